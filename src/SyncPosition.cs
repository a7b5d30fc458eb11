using System;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety {
  /// <summary>
  /// One joint's sync position, read from the jointId and positionValue attributes.
  /// </summary>
  public class SyncPosition : XmlAttributeReader {
    /// <summary>
    /// Joint ID used to identify the SyncPosition 
    /// </summary>
    public int JointId { get; private set; }

    /// <summary>
    /// The value of the position (in degrees)
    /// </summary>
    public double Position { get; private set; }

    /// <summary>
    /// Parameterless form gives joint 0 at position 0, the same values the reader form uses for
    /// missing attributes.
    /// </summary>
    public SyncPosition() {
      this.JointId = 0;
      this.Position = 0;
    }

    public SyncPosition(XmlReader reader) {
      try {
        this.JointId = ReadAttributeValue(reader, "jointId", 0);
        // A missing positionValue yields 0.0 rather than an error.
        this.Position = ReadAttributeValue(reader, "positionValue", 0.0);
      } catch (Exception e) {
        Log.Exception(e);
        throw;
      }
    }
  }
}
