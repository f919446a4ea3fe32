// Stand-in for Rewired's ControllerStatusChangedEventArgs: which controller connected or is going away.
using System;

namespace Rewired
{
    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public string name { get; private set; }

        public int controllerId { get; private set; }

        public ControllerType controllerType { get; private set; }
    }
}
