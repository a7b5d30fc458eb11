namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using Logging;

    /// <summary>
    /// Structure of cbc element in safety configuration (_SafetyConfig.xml)
    /// </summary>
    /// <exclude/>
    public class CyclicBrakeCheck : XmlAttributeReader
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CyclicBrakeCheck"/> class.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> to read information</param>
        public CyclicBrakeCheck(XmlReader reader)
        {
            try
            {
                // Created before any reading, so Joints is an empty list rather than null when no
                // Joint elements exist.
                Joints = new List<Joint>();

                // Read settings from config
                TestInterval = ReadAttributeValue(reader, "testInterval", 0);
                PreWarningTime = ReadAttributeValue(reader, "preWarningTime", 0);
                WarningOnly = ReadAttributeValue(reader, "warningOnly", false);
                MinExpectedControlError = ReadAttributeValue(reader, "minExpectedControlError", 0d);
                StandstillTolerance = ReadAttributeValue(reader, "standstillToleranceCBC", 0d);

                // Walks only this element's children; the subtree starts on the cbc element
                // itself, which is not named Joint.
                XmlReader subtree = reader.ReadSubtree();

                while (subtree.Read())
                {
                    if (subtree.NodeType == XmlNodeType.Element)
                    {
                        if ((subtree.Name == "Joint") && (reader.HasAttributes))
                        {
                            // Ids of 0 or below, including a missing or unparsable id, are
                            // skipped, so every stored joint has Id of at least 1.
                            int id = ReadAttributeValue(subtree, "id", 0);
                            // Duplicate ids are not filtered; each valid Joint element adds its
                            // own entry.
                            if (id > 0)
                            {
                                var j = new Joint();
                                j.Id = id;
                                j.Enabled = ReadAttributeValue(subtree, "enabled", false);
                                Joints.Add(j);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                // Any failure is logged and rethrown, so no partially built instance reaches the
                // caller.
                throw;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Cyclic Brake Cyclic period
        /// </summary>
        public int TestInterval { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the cyclic brake check should generate errors
        /// </summary>
        public bool WarningOnly { get; private set; }

        /// <summary>
        /// Gets the pre warning cycle
        /// </summary>
        public int PreWarningTime { get; private set; }

        /// <summary>
        /// Gets the minimum controller error
        /// </summary>
        public double MinExpectedControlError { get; private set; }

        /// <summary>
        /// Gets the standstill tolerance
        /// </summary>
        public double StandstillTolerance { get; private set; }

        /// <summary>
        /// Gets the joints and whether the cyclic brake check is enabled for each of them
        /// </summary>
        public List<Joint> Joints { get; private set; }

        #endregion

        #region Classes

        /// <summary>
        /// Stores information about a joint
        /// </summary>
        public class Joint
        {
            /// <summary>
            /// Gets or sets the joints Id.
            /// </summary>
            public int Id { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the cyclic brake check is enabled or not..
            /// </summary>
            public bool Enabled { get; set; }
        }
        #endregion
    }
}
