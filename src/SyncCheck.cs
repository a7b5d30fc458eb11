using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety {
  /// <summary>
  /// Base informaitn about a SyncCheck.
  /// </summary>
  public class SyncCheck : XmlAttributeReader {
    #region Type
    /// <summary>
    /// Name of the signal indicating sync state.
    /// </summary>
    public string SyncSignalName { get; private set; }

    /// <summary>
    /// Name of the signal that indicates the state of stepper motors.
    /// </summary>
    public string SyncStatusName { get; private set; }

    /// <summary>
    /// True if the SyncCheck is Soft.
    /// </summary>
    public bool IsSoftSyncEnabled { get { return string.IsNullOrEmpty(this.SyncSignalName); } }

    /// <summary>
    /// Holds a number of SyncPositions for each SyncCheck
    /// </summary>
    public List<SyncPosition> SyncPositions { get; private set; }
    #endregion


    #region Public
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="reader"></param>
    public SyncCheck(XmlReader reader) {
      // Soft sync is inferred from an absent or empty syncSignal attribute, which is why both
      // names default to null here.
      try {
        // Capacity 9 is only an initial size; any number of SyncPosition children is accepted.
        this.SyncPositions = new List<SyncPosition>(9);

        this.SyncSignalName = ReadAttributeValue(reader, "syncSignal", null);
        this.SyncStatusName = ReadAttributeValue(reader, "syncStatus", null);
        // Every SyncPosition child is added in document order; duplicates by joint are kept, not
        // merged.
        XmlReader subtree = reader.ReadSubtree();
        while (subtree.Read()) {
          if (subtree.NodeType == XmlNodeType.Element) {
            switch (subtree.Name) {
              case "SyncPosition": {
                  SyncPosition syncPos = new SyncPosition(subtree);
                  // A constructor never returns null, so this check is always true; a bad position
                  // throws instead and aborts the whole SyncCheck.
                  if (syncPos != null) {
                    this.SyncPositions.Add(syncPos);
                  }
                  break;
                }
            }
          }
        }
      } catch (Exception e) {
        Log.Exception(e);
        throw;
      }
    }

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose() {
      // Safe to call twice: after the first call SyncPositions is null and the block is skipped.
      try {
        if (this.SyncPositions != null) {
          this.SyncPositions.Clear();
          this.SyncPositions = null;
        }
      } catch (Exception e) {
        Log.Exception(e);
      }
    }
    #endregion
  }
}
