/*
 * Reads the signalName attribute of the current XML element into SignalName; an exception is
 * logged and swallowed, leaving SignalName null.
 */
using System;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety {
  public class StatusFunction : XmlAttributeReader {
    public string SignalName { get; private set; }

    public StatusFunction(XmlReader reader) {
      try {
        this.SignalName = ReadAttributeValue(reader, "signalName");
      } catch (Exception exc) {
        Log.Exception(exc);
      }
    }
  }
}
