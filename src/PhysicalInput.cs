namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;
    using System.Xml;

    using Logging;

    /// <summary>
    /// Structure of physical input element in safety configuration (_SafetyConfig.xml)
    /// </summary>
    /// <exclude/>
    public class PhysicalInput : XmlAttributeReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalInput"/> class.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> to read information</param>
        public PhysicalInput(XmlReader reader)
        {
            try
            {
                // An absent or empty attribute gives an empty signal name.
                SignalName = ReadAttributeValue(reader, "signalName");
            }
            catch (Exception e)
            {
                Log.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Gets the signal name
        /// </summary>
        public string SignalName { get; private set; }
    }
}
