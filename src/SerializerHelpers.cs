using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// dxmMetaData is a container for JSON deserialized by System.Text.Json
/// </summary>
class dxmMetaData
{
    public string Id { get; set; }
    public int TotalChannels { get; set; }
    public string DataStatus { get; set; }
    /// <summary>
    /// Held as an int, so the JSON must give the date as a number; a date string fails to
    /// deserialize.
    /// </summary>
    public int DateCreated { get; set; }
    /// <summary>
    /// Calibration entries are keyed by a string from the JSON.
    /// </summary>
    public Dictionary<string, dxmCalibration> Calibration { get; set; }
}

class dxmCalibration
{
    public int SPS { get; set; }
    public string Type { get; set; }
    public float Scale { get; set; }
    public float Offset { get; set; }
}

/// <summary>
/// More metadata container classes for System.Text.Json
/// </summary>
public class Calibration
{
    public double Scale { get; set; }
    public double Offset { get; set; }
}

public class Root
{
    public List<Calibration> calibration { get; set; }
}

/// <summary>
/// Serialization methods.
/// </summary>
public static class SerializerHelpers
{
    // Kept for reuse: a serializer made with an XmlRootAttribute is not cached by the framework,
    // and each new one would load another generated assembly.
    private static XmlSerializer arrayOfSensorSerializer;

    /// <summary>
    /// Generic serializer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <param name="filePath"></param>
    public static void SerializeToFile<T>(T obj, string filePath)
    {
        var serializer = new XmlSerializer(typeof(T));
        // StreamWriter overwrites an existing file and writes UTF-8.
        using (var writer = new StreamWriter(filePath))
        {
            serializer.Serialize(writer, obj);
        }
    }

    /// <summary>
    /// Generic de-serializer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static T DeserializeFromFile<T>(string filePath) where T : class
    {
        var serializer = new XmlSerializer(typeof(T));
        using (var reader = new StreamReader(filePath))
        {
            // The "as" cast returns null instead of throwing when the root does not deserialize to
            // T.
            return serializer.Deserialize(reader) as T;
        }
    }

    /// <summary>
    /// Serializer that allows loading of two .xwds formats! The old one (versions &lt;= 1.0.8.x) and the new one (&gt;= 2.0.0.0)
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static object DeserializeSmart(string filePath)
    {
        string rootElement;

        using (var sr = new StreamReader(filePath))
        {
            // Assumes the first line is the XML declaration and the root element is on the second
            // line; a file written on a single line or with a comment first is rejected.
            sr.ReadLine();                      // XML declaration
            string? firstEl = sr.ReadLine();    // first element

            firstEl = firstEl?.Trim();

            if (firstEl?.StartsWith("<ArrayOfSensor") == true)
                rootElement = "ArrayOfSensor";
            else if (firstEl?.StartsWith("<SimulationSession") == true)
                rootElement = "SimulationSession";
            else
                throw new InvalidOperationException("Unrecognized root element.");
        }

        // The file is opened a second time so the serializer reads from the start.
        using (var fs = new StreamReader(filePath))
        {
            if (rootElement == "ArrayOfSensor")
            {
                // Create a serializer using the root name "ArrayOfSensor", once
                var serializer = arrayOfSensorSerializer ??= new XmlSerializer(
                                     typeof(List<xWaveSimulator.Sensor>),
                                     new XmlRootAttribute("ArrayOfSensor"));

                return serializer.Deserialize(fs);
            }
            else
            {
                // Returns a SimulationSession for the new format and a List of Sensor for the old
                // one, so callers must check the type.
                var serializer = new XmlSerializer(typeof(SimulationSession));
                return serializer.Deserialize(fs);
            }
        }
    }
}

/// <summary>
/// A class representing an XML root element &lt;SimulationSession&gt; with Broker and Sensors elements.
/// The Sensors element contains a list of Sensor objects.
/// </summary>
[XmlRoot("SimulationSession")]
public class SimulationSession
{
    public string Broker { get; set; }

    [XmlArray("Sensors")]
    [XmlArrayItem("Sensor")]
    public List<xWaveSimulator.Sensor> Sensors { get; set; }

    public SimulationSession()
    {
        // A session that lists no Sensors still gets an empty list rather than null.
        Sensors = new List<xWaveSimulator.Sensor>();
    }
}
