/*
 * Declares an empty component with no members or behaviour.
 */
using UnityEngine;

public class Checker : MonoBehaviour
{
    
}
