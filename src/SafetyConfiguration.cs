/*
 * Loads the safety configuration file from the controller's file system into lists of drive
 * modules and stop functions, along with the safety option type and the file's version. The
 * constructor checks the file name and that the file exists, and sets the type from the
 * controller's installed options. It then streams the file, finds the SafetyCfg element, requires
 * version 1.0 and hands each DriveModuleConfiguration and StopFunction element to its own class.
 * Every failure is logged and rethrown.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using Logging;

    using Controller = Controller.IRC5.Controller;

    /// <summary>
    /// Structure of _SafetyConfig.xml
    /// </summary>
    /// <exclude/>
    public class SafetyConfiguration : XmlAttributeReader
    {
        /// <summary>
        /// Reads the _SafetyConfig.xml file and deserialize attributes one deep level
        /// </summary>
        /// <param name="controller">Controller object</param>
        /// <param name="fileName">Complete filename of the _SafetyConfig.xml file</param>
        public SafetyConfiguration(Controller controller, string fileName)
        {
            try
            {
                // The capacities are only starting sizes; the lists grow to hold any number of
                // elements.
                DriveModules = new List<DriveModule>(2);
                StopFunctions = new List<StopFunction>(8);
                Type = SafetyCtrlType.None;
                ConfigVersion = null;

                // A null name and an empty name are both reported as an argument null error,
                // before the controller is used.
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException("fileName");
                }

                if (!controller.FileSystem.FileServices.FileExists(fileName))
                {
                    throw new FileNotFoundException(fileName);
                }

                // If both options are present, Pro wins; with neither, Type stays None.
                if (controller.IsOptionPresent("SAFEMOVEPRO"))
                {
                    Type = SafetyCtrlType.Pro;
                }
                else if (controller.IsOptionPresent("SAFEMOVEBASIC"))
                {
                    Type = SafetyCtrlType.Basic;
                }

                XmlReaderSettings settings = new XmlReaderSettings();

                // read stream
                using (Stream stream = controller.FileSystem.FileServices.Get(fileName))
                {
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        // With no resolver, references to external resources in the file are not
                        // fetched.
                        reader.XmlResolver = null;
                        settings.IgnoreComments = true;
                        settings.IgnoreProcessingInstructions = true;
                        settings.IgnoreWhitespace = true;
                        // If the file has no SafetyCfg element, nothing is read and the object is
                        // returned with empty lists and a null ConfigVersion, without an error.
                        if (reader.ReadToFollowing("SafetyCfg"))
                        {
                            XmlReader subtree = reader.ReadSubtree();
                            // The subtree reader has not moved yet, so the attribute is still read
                            // from the SafetyCfg element itself.
                            ConfigVersion = ReadAttributeValue(reader, "version");

                            // Only the exact text 1.0 passes; a missing or empty version and any
                            // other text, such as 1.00, throw.
                            if (string.IsNullOrEmpty(ConfigVersion))
                            {
                                throw new Exception("File not valid: " + fileName);
                            }
                            else if (ConfigVersion != "1.0")
                            {
                                throw new Exception("Configuration file version " + ConfigVersion + " is not supported for: " + fileName);
                            }

                            // Each matching element at any depth below SafetyCfg is added in file
                            // order, and duplicates are kept.
                            while (subtree.Read())
                            {
                                if (subtree.NodeType == XmlNodeType.Element)
                                {
                                    switch (subtree.Name)
                                    {
                                        case "DriveModuleConfiguration":
                                            {
                                                DriveModules.Add(new DriveModule(subtree));
                                                break;
                                            }

                                        case "StopFunction":
                                            {
                                                StopFunctions.Add(new StopFunction(subtree));
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the StopFunctions
        /// </summary>
        public List<StopFunction> StopFunctions { get; private set; }

        /// <summary>
        /// Gets the drive modules
        /// </summary>
        public List<DriveModule> DriveModules { get; private set; }

        /// <summary>
        /// Gets the safety controller type (Pro/Basic)
        /// </summary>
        public SafetyCtrlType Type { get; private set; }

        /// <summary>
        /// Gets the configuration version
        /// </summary>
        public string ConfigVersion { get; private set; }

        /// <summary>
        /// Returns null for null or empty input. Otherwise it trims carriage returns, line feeds
        /// and spaces from both ends and keeps tabs and inner characters. A leading space before A1
        /// and a trailing line break give A1, and text of only spaces gives an empty string rather
        /// than null.
        /// </summary>
        internal static string CleanUpText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            return text.Trim('\r', '\n', ' ');
        }
    }
}
