namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;

    /// <summary>
    /// Event argument containing the state of the different joints
    /// </summary>
    public class CyclicBrakeStateEventArgs : EventArgs
    {
        /// <summary>
        /// Contains the states of the different joints
        /// </summary>
        private CBCState _state;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyclicBrakeStateEventArgs"/> class.
        /// </summary>
        /// <param name="state">Current state of the different joints</param>
        public CyclicBrakeStateEventArgs(CBCState state)
        {
            // Holds the state object handed in; handlers read it through State.
            _state = state;
        }

        /// <summary>
        /// Gets the current state of the different joints
        /// </summary>
        /// <exclude/>
        public CBCState State
        {
            get { return _state; }
        }
    }
}
