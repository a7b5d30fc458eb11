/*
 * Builds a stop function from the current XML element. It reads the name, stopType and mode
 * attributes, then id (default 0) and protected (default false). It then scans the element's whole
 * subtree and keeps the first PhysicalInput and the first StatusFunction element found at any
 * depth. Any error is logged and rethrown, so a caller never receives a partly built object.
 */
using System;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety {
  public class StopFunction : XmlAttributeReader {
    public PhysicalInput PhysicalInput { get; private set; }

    public StatusFunction StatusFunction { get; private set; }

    public string Name { get; private set; }

    public string Type { get; private set; }

    public string Mode { get; private set; }

    public int Id { get; private set; }

    public bool Protected { get; private set; }

    public StopFunction(XmlReader reader) {
      try {
        this.Name = ReadAttributeValue(reader, "name");
        this.Type = ReadAttributeValue(reader, "stopType");
        this.Mode = ReadAttributeValue(reader, "mode");
        this.Id = ReadAttributeValue(reader, "id", 0);
        this.Protected = ReadAttributeValue(reader, "protected", false);
        // Attributes must be read before this point, because reading the subtree moves the
        // underlying reader off this element.
        XmlReader subtree = reader.ReadSubtree();

        while (subtree.Read()) {
          if (subtree.NodeType == XmlNodeType.Element) {
            switch (subtree.Name) {
              case "PhysicalInput": {
                  // Only the first match is kept; later PhysicalInput elements are skipped without
                  // being parsed.
                  if (this.PhysicalInput == null)
                    this.PhysicalInput = new PhysicalInput(subtree);
                  break;
                }
              case "StatusFunction": {
                  if (this.StatusFunction == null)
                    this.StatusFunction = new StatusFunction(subtree);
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

  }
}
