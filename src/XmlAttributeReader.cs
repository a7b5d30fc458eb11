namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;
    using System.Xml;

    using Logging;

    /// <summary>
    /// Abstract class with generic functions to read xml attributes
    /// </summary>
    /// <exclude/>
    public abstract class XmlAttributeReader
    {
        #region Methods

        /// <summary>
        /// Reads the attribute value of the specified attribute
        /// </summary>
        /// <param name="reader">Xml file reader</param>
        /// <param name="attr">Attribute to read</param>
        /// <param name="defaultValue">Default value (if attribute value is empty or not specified)</param>
        /// <returns>Value as string</returns>
        protected string ReadAttributeValue(XmlReader reader, string attr, string defaultValue)
        {
            // An element without attributes falls straight through to the default without calling
            // GetAttribute.
            if (reader.HasAttributes)
            {
                try
                {
                    string attrValue = reader.GetAttribute(attr);
                    // An attribute that is present but empty is treated the same as a missing one,
                    // so the default wins.
                    if (!string.IsNullOrEmpty(attrValue))
                    {
                        return attrValue;
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    // Unlike the typed overloads, the string overload rethrows, so a reader
                    // failure here aborts the caller's parse.
                    throw;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the attribute value of the specified attribute
        /// </summary>
        /// <param name="reader">Xml file reader</param>
        /// <param name="attr">Attribute to read</param>
        /// <returns>Value as string or empty string if no attribute value was found</returns>
        protected string ReadAttributeValue(XmlReader reader, string attr)
        {
            // A missing or empty attribute yields an empty string, never null.
            return ReadAttributeValue(reader, attr, string.Empty);
        }

        /// <summary>
        /// Reads the attribute value of the specified attribute
        /// </summary>
        /// <param name="reader">Xml file reader</param>
        /// <param name="attr">Attribute to read</param>
        /// <param name="defaultValue">Default value (if attribute value is empty or not specified)</param>
        /// <returns>Value as int</returns>
        protected int ReadAttributeValue(XmlReader reader, string attr, int defaultValue)
        {
            if (reader.HasAttributes)
            {
                try
                {
                    string attrValue = reader.GetAttribute(attr);
                    if (!string.IsNullOrEmpty(attrValue))
                    {
                        // A non-numeric or out-of-range value throws here, is logged below and the
                        // default is returned, so malformed input never aborts the parse.
                        return Convert.ToInt32(attrValue);
                    }
                }
                catch (Exception ex)
                {
                    // Swallowed on purpose: a bad number falls back to the default instead of
                    // aborting the whole configuration.
                    Log.Exception(ex);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the attribute value of the specified attribute
        /// </summary>
        /// <param name="reader">Xml file reader</param>
        /// <param name="attr">Attribute to read</param>
        /// <param name="defaultValue">Default value (if attribute value is empty or not specified)</param>
        /// <returns>Value as double</returns>
        protected double ReadAttributeValue(XmlReader reader, string attr, double defaultValue)
        {
            if (reader.HasAttributes)
            {
                try
                {
                    string attrValue = reader.GetAttribute(attr);
                    if (!string.IsNullOrEmpty(attrValue))
                    {
                        // Invariant culture so "0.5" parses the same on a controller set to a
                        // comma-decimal culture.
                        return Convert.ToDouble(attrValue, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the attribute value of the specified attribute
        /// </summary>
        /// <param name="reader">Xml file reader</param>
        /// <param name="attr">Attribute to read</param>
        /// <param name="defaultValue">Default value (if attribute value is empty or not specified)</param>
        /// <returns>Value as decimal</returns>
        protected decimal ReadAttributeValue(XmlReader reader, string attr, decimal defaultValue)
        {
            if (reader.HasAttributes)
            {
                try
                {
                    string attrValue = reader.GetAttribute(attr);
                    if (!string.IsNullOrEmpty(attrValue))
                    {
                        // Invariant culture for the same reason as the double overload.
                        return Convert.ToDecimal(attrValue, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the attribute value of the specified attribute
        /// </summary>
        /// <param name="reader">Xml file reader</param>
        /// <param name="attr">Attribute to read</param>
        /// <param name="defaultValue">Default value (if attribute value is empty or not specified)</param>
        /// <returns>Value as bool</returns>
        protected bool ReadAttributeValue(XmlReader reader, string attr, bool defaultValue)
        {
            if (reader.HasAttributes)
            {
                try
                {
                    string attrValue = reader.GetAttribute(attr);
                    if (!string.IsNullOrEmpty(attrValue))
                    {
                        // Convert.ToBoolean accepts only "True" or "False" in any case; "1" or
                        // "yes" throws and falls back to the default.
                        return Convert.ToBoolean(attrValue);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            return defaultValue;
        }

        #endregion
    }
}
