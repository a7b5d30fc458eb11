// Stand-in for the pendant's shortcut bar (DRAVEVIO.Robotics.Paint.TPU.Controls): one button per
// shortcut of the screen's configuration; a press calls the screen's OnTpuCommand.
namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;

    using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

    /// <summary>The shortcut bar of a screen.</summary>
    public class TpuShortcutBar : FlowLayoutPanel
    {
        internal TpuShortcutBar(TpuWindowBaseRobot owner, IEnumerable<XmlElement> shortcuts)
        {
            Dock = DockStyle.Fill;
            foreach (XmlElement node in shortcuts)
            {
                TpuShortcut shortcut = new TpuShortcut(node.GetAttribute("id"), node.GetAttribute("text"));
                shortcut.Click += delegate { owner.OnTpuCommand(shortcut); };
                Controls.Add(shortcut);
            }
        }

        /// <summary>Gets the shortcut with the given id, or null.</summary>
        public TpuShortcut GetItem(string id)
        {
            return Controls.OfType<TpuShortcut>().FirstOrDefault(s => s.ID == id);
        }

        /// <summary>A shortcut button; a selected one is shown highlighted.</summary>
        public class TpuShortcut : Button
        {
            private bool _selected;

            internal TpuShortcut(string id, string text)
            {
                ID = id;
                Text = text;
                AutoSize = true;
                UseVisualStyleBackColor = false;
            }

            public string ID { get; private set; }

            public bool Selected
            {
                get
                {
                    return _selected;
                }

                set
                {
                    _selected = value;
                    BackColor = value ? Color.LightSkyBlue : SystemColors.Control;
                }
            }
        }
    }
}
