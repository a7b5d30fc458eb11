// Stand-in for the platform's event delegates (DRAVEVIO.Robotics.Paint.Handler).
namespace DRAVEVIO.Robotics.Paint
{
    /// <summary>Event without arguments.</summary>
    public delegate void Handler();

    /// <summary>Event with one value.</summary>
    public delegate void Handler<T>(T value);

    /// <summary>Event with a sender and a value.</summary>
    public delegate void Handler<T1, T2>(T1 sender, T2 value);

    /// <summary>Event with a sender and two values.</summary>
    public delegate void Handler<T1, T2, T3>(T1 sender, T2 value1, T3 value2);
}
