using System;

namespace EvvoMex.AlveTroG3
{
    public partial class Rotator
    {
        #region Dispose

        public void Dispose()
        {
            // Lets go of this instance's hub connection; the hub closes when no client is left.
            sharedresources.DisconnectClient(clientId);
        }

        #endregion Dispose

        #region Asynchronous Communication Interface

        public void CommandBlind(string command, bool raw)
        {
            throw new NotSupportedException("CommandBlind is not supported by this driver.");
        }

        public bool CommandBool(string command, bool raw)
        {
            throw new NotSupportedException("CommandBool is not supported by this driver.");
        }

        public string CommandString(string command, bool raw)
        {
            throw new NotSupportedException("CommandString is not supported by this driver.");
        }

        #endregion Asynchronous Communication Interface
    }
}
