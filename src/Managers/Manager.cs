/*
 * Abstract MonoBehaviour base; each subclass implements a parameterless Initialize.
 */
using UnityEngine;

namespace Managers
{
    public abstract class Manager : MonoBehaviour
    {
        public abstract void Initialize();

    }
}
