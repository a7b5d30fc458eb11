// Stand-in for the platform's resource library: reads a screen assembly's string table
// (the embedded Resources/Strings.resx of that assembly).
namespace DRAVEVIO.Robotics.Paint.Resources
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Resources;

    /// <summary>The string table of one assembly.</summary>
    public class Resources
    {
        private readonly ResourceManager _manager;

        /// <summary>Opens the string table of the given assembly.</summary>
        public Resources(Assembly assembly)
        {
            _manager = new ResourceManager(assembly.GetName().Name + ".Resources.Strings", assembly);
        }

        /// <summary>Gets the string with the given id; an unknown id throws.</summary>
        public string GetString(string id)
        {
            string text = _manager.GetString(id);
            if (text == null)
            {
                throw new KeyNotFoundException("No string with id " + id);
            }

            return text;
        }
    }
}
