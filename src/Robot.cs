namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;
    using System.Xml;

    using Logging;

    /// <summary>
    /// Structure of robot element in safety configuration (_SafetyConfig.xml)
    /// </summary>
    /// <exclude/>
    public class Robot : XmlAttributeReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Robot"/> class.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> to read information</param>
        public Robot(XmlReader reader)
        {
            try
            {
                // An absent or empty name attribute gives an empty string.
                Name = ReadAttributeValue(reader, "name");
            }
            catch (Exception e)
            {
                Log.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Gets the robot name
        /// </summary>
        public string Name { get; private set; }
    }
}
