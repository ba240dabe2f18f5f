/*
 * Marker attribute with no data, placed on BoxManager's runtime-shown fields.
 */
using UnityEngine;

public class DisplayOnlyRun : PropertyAttribute
{

}
