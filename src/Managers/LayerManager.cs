using UnityEngine;
using Utils;
using LEGO.WelraLor.Logger;

namespace Managers
{
    /**
     * A singleton object, Layer Manager, that is used to obtain specific Layer Mask value
     * */
    public static class LayerManager
    {
        
        //Declaring static variables
        public static int RaycastIgnoreLayer = 0;
    

        /// <summary>
        /// Unity resolves layer names at runtime; NameToLayer returns -1 if no layer with this name
        /// exists.
        /// </summary>
        static LayerManager()
        {
            //Initializing static variables with the values corresposing to their string names
            RaycastIgnoreLayer = LayerMask.NameToLayer("Ignore Raycast");
        }

    }
}
