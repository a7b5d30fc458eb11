namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    using System;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;

    /// <summary>
    /// Event argument containing the current mode of the controller
    /// </summary>
    public class ControllerModeEventArgs : EventArgs
    {
        /// <summary>
        /// Contains the current mode
        /// </summary>
        private ControllerMode _controllerMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerModeEventArgs"/> class.
        /// </summary>
        /// <param name="controllerMode">Current mode of the controller</param>
        public ControllerModeEventArgs(ControllerMode controllerMode)
        {
            // The mode is captured once at construction, so handlers see the value at the time the
            // event was raised, not a live one.
            _controllerMode = controllerMode;
        }

        /// <summary>
        /// Gets the current mode of the controller
        /// </summary>
        /// <exclude/>
        public ControllerMode ControllerMode
        {
            // Read-only, so one instance can be handed to several handlers without any of them
            // changing it.
            get { return _controllerMode; }
        }
    }
}
