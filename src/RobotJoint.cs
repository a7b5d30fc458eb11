namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;
    using System.Xml;

    using Logging;

    /// <summary>
    /// Structure of robot joints element in safety configuration (_SafetyConfig.xml)
    /// </summary>
    /// <exclude/>
    public class RobotJoint : XmlAttributeReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RobotJoint"/> class.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> to read information</param>
        public RobotJoint(XmlReader reader)
        {
            try
            {
                // Falls back to 0 and 0.0 when the attributes are missing or cannot be parsed.
                JointId = ReadAttributeValue(reader, "id", 0);
                CalPosition = ReadAttributeValue(reader, "calPosition", 0.0);
            }
            catch (Exception e)
            {
                Log.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Gets the joint number
        /// </summary>
        public int JointId { get; private set; }

        /// <summary>
        /// Gets the calibration position value
        /// </summary>
        public double CalPosition { get; private set; }
    }
}
