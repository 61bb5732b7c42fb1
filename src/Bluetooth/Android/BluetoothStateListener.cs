namespace Bluetooth.Android
{
    using LEGO.WelraLor.Logger;
    using UnityEngine;

    /// <summary>
    /// Wrapper class for the BTStateChangedListener
    /// </summary>
    public class BluetoothStateListener : AndroidJavaProxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BluetoothStateListener"/> class.
        /// </summary>
        public BluetoothStateListener()
            : base("com.lego.lms.ev3.retail.bluetooth.BluetoothManager$BTStateChangedListener")
        {
        }

        /// <summary>
        /// Each state change below is both logged and forwarded to the app as its own message.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The Bluetooth is turned on
        /// </summary>
        public void on()
        {
            logger.Info("Bluetooth is on");
            // Empty payload; the message name carries the whole state.
            UnityUtils.UnitySendMessage("onBluetoothOn", string.Empty);
        }

        /// <summary>
        /// The Bluetooth is turned off
        /// </summary>
        public void off()
        {
            logger.Info("Bluetooth is off");
            // Sent once the radio is fully off, after any turning-off message.
            UnityUtils.UnitySendMessage("onBluetoothOff", string.Empty);
        }

        /// <summary>
        /// The Bluetooth is turning on
        /// </summary>
        public void turningOn()
        {
            logger.Info("Bluetooth is turning on");
            // An intermediate state; onBluetoothOn follows once the radio is ready.
            UnityUtils.UnitySendMessage("onBluetoothTurningOn", string.Empty);
        }

        /// <summary>
        /// The Bluetooth is turning off
        /// </summary>
        public void turningOff()
        {
            logger.Info("Bluetooth is turning off");
            // An intermediate state; onBluetoothOff follows when the radio has stopped.
            UnityUtils.UnitySendMessage("onBluetoothTurningOff", string.Empty);
        }
    }
}
