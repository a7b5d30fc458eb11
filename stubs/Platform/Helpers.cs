// Stand-in for the platform's small number helpers (DRAVEVIO.Robotics.Paint.Convert and .Math).
namespace DRAVEVIO.Robotics.Paint.Convert
{
    using System.Globalization;

    /// <summary>Number to text conversion for display.</summary>
    public static class Convert
    {
        /// <summary>Formats a number without trailing zeros, with a dot as decimal separator.</summary>
        public static string ToString(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.Math
{
    /// <summary>Angle conversion.</summary>
    public static class Math
    {
        /// <summary>Converts radians to degrees.</summary>
        public static double RadToDeg(double radians)
        {
            return radians * 180.0 / System.Math.PI;
        }
    }
}
