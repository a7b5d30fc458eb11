/*
 * Event arguments that carry one SupervisionStatus value, fixed at construction and exposed
 * read-only to event handlers.
 */
using System;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety {
    public class SupervisionStatusEventArgs : EventArgs {
        #region private

        /// <summary>
        /// Set only by the constructor; no setter exists, so handlers all see the same value.
        /// </summary>
        private SupervisionStatus _supervisionStatus;

        #endregion private

        #region public constructors

        public SupervisionStatusEventArgs(SupervisionStatus supervisionStatus) {
            this._supervisionStatus = supervisionStatus;
        }

        #endregion

        #region public interface

        public SupervisionStatus SupervisionStatus {
            get { return this._supervisionStatus; }
        }

        #endregion
    }
}
