/*
 * Builds one drive module's settings from its element in the safety configuration. The id and
 * manual-mode speed come from the element's attributes. A subtree reader then walks the element's
 * descendants and hands each Robot, SyncCheck and CyclicBrakeCheck element to its own class, which
 * reads from the same reader position. Other element names are passed over. An exception from any
 * child is logged and rethrown, so one bad child fails the whole module.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;
    using System.Xml;

    using Logging;

    /// <summary>
    /// Structure of drive module element in safety configuration (_SafetyConfig.xml)
    /// </summary>
    /// <exclude/>
    public class DriveModule : XmlAttributeReader
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveModule"/> class.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> to read information</param>
        public DriveModule(XmlReader reader)
        {
            try
            {
                // Robot and SyncCheck start at null so the checks below keep the first element of
                // each kind; CyclicBrakeCheck relies on the property's default null for the same
                // rule.
                Robot = null;
                SyncCheck = null;

                // A missing, empty or unparsable attribute gives 0 here rather than an exception,
                // because the numeric readers log the parse failure and return the default.
                Id = ReadAttributeValue(reader, "driveModuleId", 0);
                MaxSpeedManualMode = ReadAttributeValue(reader, "maxSpeedManualMode", 0d);

                // The subtree reader covers this element and all its descendants. Its first Read
                // lands on the drive module element itself, which matches no case, and a matching
                // element nested at any depth is also picked up.
                XmlReader subtree = reader.ReadSubtree();
                while (subtree.Read())
                {
                    if (subtree.NodeType == XmlNodeType.Element)
                    {
                        switch (subtree.Name)
                        {
                            case "Robot":
                                // A second Robot element is read past and ignored, so the first
                                // one in the file wins.
                                if (Robot == null)
                                {
                                    Robot = new Robot(subtree);
                                }

                                break;

                            case "ExternalAxis":
                                // Not used
                                break;

                            case "Tool":
                                // Not used
                                break;

                            case "SyncCheck":
                                if (SyncCheck == null)
                                {
                                    SyncCheck = new SyncCheck(subtree);
                                }

                                break;

                            case "CyclicBrakeCheck":
                                if (CyclicBrakeCheck == null)
                                {
                                    CyclicBrakeCheck = new CyclicBrakeCheck(subtree);
                                }

                                break;

                            case "SafeZone":
                                break;

                            case "SafeRange":
                                break;

                            case "ToolPositionSupervision":
                                break;

                            case "AxisPositionSupervision":
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrowing after logging makes the caller that builds the whole configuration
                // fail as well.
                Log.Exception(e);
                throw;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets robot information
        /// </summary>
        public Robot Robot { get; private set; }

#pragma warning disable SA1623 // Property summary documentation must match accessors
        /// <summary>
        /// Gets synchronization information
        /// </summary>
        public SyncCheck SyncCheck { get; private set; }
#pragma warning restore SA1623 // Property summary documentation must match accessors

#pragma warning disable SA1623 // Property summary documentation must match accessors
        /// <summary>
        /// Gets cyclic brake information
        /// </summary>
        public CyclicBrakeCheck CyclicBrakeCheck { get; private set; }
#pragma warning restore SA1623 // Property summary documentation must match accessors

        /// <summary>
        /// Gets the id of the drive module
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Gets the maximum speed in Manual Reduced Speed mode
        /// </summary>
        public double MaxSpeedManualMode { get; private set; }
        #endregion
    }
}
