/*
 * Groups the eight UI port widgets of one brick view, which are passed in already built, together
 * with an assignable BrickInformation. PBrick is not stored here: each read walks AppManager to
 * the communication server and returns whatever brick that server currently holds.
 */
using EV3UI;
using Managers;
using UnityEngine;

namespace Bluetooth
{
    public class UIBrick
    {
        private UIPort uiPort1;
        private UIPort uiPort2;
        private UIPort uiPort3;
        private UIPort uiPort4;
        
        private UIPort uiPortA;
        private UIPort uiPortB;
        private UIPort uiPortC;
        private UIPort uiPortD;

        /// <summary>
        /// The arguments come in a fixed order, numbered ports first and lettered ports second.
        /// Swapping the two groups would bind widgets to the wrong properties without raising any
        /// error.
        /// </summary>
        public UIBrick(UIPort p1, UIPort p2, UIPort p3, UIPort p4, UIPort pA, UIPort pB, UIPort pC, UIPort pD)
        {
            this.uiPort1 = p1;
            this.uiPort2 = p2;
            this.uiPort3 = p3;
            this.uiPort4 = p4;
            
            this.uiPortA = pA;
            this.uiPortB = pB;
            this.uiPortC = pC;
            this.uiPortD = pD;
        }

        public BrickInformation BrickInformation { get; set; }

        public PBrick PBrick
        {
            get
            {
                return AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick;
            }
        }

        public UIPort Port1
        {
            get { return uiPort1; }
        }

        public UIPort Port2
        {
            get { return uiPort2; }
        }

        public UIPort Port3
        {
            get { return uiPort3; }
        }

        public UIPort Port4
        {
            get { return uiPort4; }
        }

        public UIPort PortA
        {
            get { return uiPortA; }
        }

        public UIPort PortB
        {
            get { return uiPortB; }
        }

        public UIPort PortC
        {
            get { return uiPortC; }
        }

        public UIPort PortD
        {
            get { return uiPortD; }
        }
    }
}
