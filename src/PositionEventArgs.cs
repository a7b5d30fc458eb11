namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;

    /// <summary>
    /// Event argument containing the positions of the robot
    /// </summary>
    public class PositionEventArgs : EventArgs
    {
        /// <summary>
        /// Contains the current positions of the robot
        /// </summary>
        private RobTypeJoint[] _positions;

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionEventArgs"/> class.
        /// </summary>
        /// <param name="positions">Current positions of the robot</param>
        public PositionEventArgs(RobTypeJoint[] positions)
        {
            // The array is stored as given, so callers and handlers share the same array instance.
            _positions = positions;
        }

        /// <summary>
        /// Gets the current positions of the robot
        /// </summary>
        /// <exclude/>
        public RobTypeJoint[] Positions
        {
            get { return _positions; }
        }
    }
}
