/*
 * Declares a Snap subtype that adds no members of its own.
 */
using UnityEngine;
using Model;
using Managers;
using Messaging;

namespace UI 
{
    public class StretchableSnap : Snap 
    {
    }
}
