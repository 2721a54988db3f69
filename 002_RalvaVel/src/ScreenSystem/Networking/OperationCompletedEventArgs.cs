using Microsoft.Xna.Framework.Net;
using System;


//To enable some things to happen after a packetsending operation. Ex. no waiting if the peerlistreceived.
namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// Carries the IAsyncResult of a finished asynchronous call to event handlers. The setter lets
    /// it be replaced after construction.
    /// </summary>
    class OperationCompletedEventArgs : EventArgs
    {
        #region Fields
        private IAsyncResult asyncResult;
        #endregion

        public IAsyncResult AsyncResult
        {
            set { asyncResult = value; }
            get { return this.asyncResult; }

        }

        #region Initialization Method
        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
        #endregion
    }
}
