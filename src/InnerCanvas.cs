/*
 * Unity component that only holds a public Scope reference.
 */
using Model;
using UnityEngine;
using Views;

public class InnerCanvas : MonoBehaviour
{
    public Scope Scope;
}
