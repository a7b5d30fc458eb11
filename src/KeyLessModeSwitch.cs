namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    /// <summary>
    /// Keyless mode switch
    /// </summary>
    public class KeyLessModeSwitch
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyLessModeSwitch"/> class.
        /// </summary>
        public KeyLessModeSwitch()
        {
        }
    }
}
