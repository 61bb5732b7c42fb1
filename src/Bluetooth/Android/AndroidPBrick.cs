/*
 * Wraps a Java PBrick object reached through Unity's Android bridge, so each property reads or
 * writes through a call on that object and nothing is cached on the C# side. One constructor wraps
 * an existing object; another finds it by MAC address through the default Bluetooth adapter and
 * the BluetoothManager.
 */
namespace Bluetooth.Android
{
    using UnityEngine;

    public class AndroidPBrick : PBrick, IAndroidWrapper
    {
        private AndroidJavaObject pBrick;

        public AndroidPBrick(AndroidJavaObject pBrick)
        {
            this.pBrick = pBrick;
        }

        public AndroidPBrick(string macAddr)
        {
            // android.bluetooth.BluetoothDevice
            AndroidJavaObject device = new AndroidJavaClass("android.bluetooth.BluetoothAdapter")
                                            .CallStatic<AndroidJavaObject>("getDefaultAdapter")
                                            .Call<AndroidJavaObject>("getRemoteDevice", macAddr);
            
            // com.lego.lms.ev3.retail.bluetooth.BluetoothManager
            AndroidJavaObject btManager = new AndroidJavaClass("com.lego.lms.ev3.retail.bluetooth.BluetoothManager")
                                            .CallStatic<AndroidJavaObject>("getDefaultManager");

            // com.lego.lms.ev3.retail.bluetooth.PBrick
            AndroidJavaObject brick = btManager.Call<AndroidJavaObject>("getPBrickFromDevice", device);

            this.pBrick = brick;
        }

        /// <summary>
        /// Leaves pBrick null, so a subclass using this must override Name, Type and Address, whose
        /// base bodies call into pBrick.
        /// </summary>
        protected AndroidPBrick()
        {
        }

        public override string Name
        {
            get { return this.pBrick.Call<string>("getName"); }
            // Writes the Java "_name" field directly, while the getter reads through getName().
            set { this.pBrick.Set<string>("_name", value); }
        }

        public override string Type
        {
            // getType() returns an object, and its "_name" field supplies the string.
            get { return this.pBrick.Call<AndroidJavaObject>("getType").Get<string>("_name"); }
        }

        public override string Address
        {
            get { return this.pBrick.Call<string>("getAddress"); }
        }

        public AndroidJavaObject JavaObject
        {
            get { return this.pBrick; }
        }
    }
}
