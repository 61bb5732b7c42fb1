namespace Bluetooth.Android
{
    using LEGO.WelraLor.Logger;
    using UnityEngine;

    /// <summary>
    /// Wrapper class for the AvailableEV3sListener
    /// Used when bluetooth devices are discovered
    /// </summary>
    public class AvailableEV3sListener : AndroidJavaProxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableEV3sListener"/> class.
        /// </summary>
        public AvailableEV3sListener()
            : base("com.lego.lms.ev3.retail.bluetooth.BluetoothManager$AvailableEV3sListener")
        {
        }

        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only signals that the list changed; receivers must fetch the new list themselves.
        /// </summary>
        public void listOfAvailableEV3sChanged()
        {
            logger.Debug("listOfAvailableEV3sChanged - sending onListOfAvailableEV3sChanged");
            UnityUtils.UnitySendMessage("onListOfAvailableEV3sChanged", string.Empty);
        }

        /// <summary>
        /// Sends an empty payload; the event name alone tells the app that scanning failed.
        /// </summary>
        public void scanCouldNotBeStarted()
        {
            logger.Debug("scanCouldNotBeStarted - sending onScanCouldNotBeStarted");
            UnityUtils.UnitySendMessage("onScanCouldNotBeStarted", string.Empty);
        }

        /// <summary>
        /// Answers Java hashCode calls on this proxy with a constant so Java collections can hash
        /// it.
        /// </summary>
        public int hashCode()
        {
            return 42;
        }
    }
}
