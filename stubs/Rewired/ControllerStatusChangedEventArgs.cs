// Stand-in for Rewired's ControllerStatusChangedEventArgs: which controller connected or is going away.
using System;

namespace Rewired
{
    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        public int controllerId { get; private set; }

        public ControllerType controllerType { get; private set; }
    }
}
