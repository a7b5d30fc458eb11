namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    /// <summary>
    /// Safety controller type
    /// </summary>
    public enum SafetyCtrlType : int
    {
        /// <summary>
        /// Explicit values keep the integer mapping fixed.
        /// </summary>
        Basic = 0,
        Pro = 1,
        None = 2,
    }
}
