/*
 * Stars carry the bonus points the player adds when touching them.
 */
using UnityEngine;

//Script, das ab- und aktiviert an Sternen angehängt wird. Dieses tut sie ab bei teilnehmenden
//wenn die teilnehmenden sie einsammeln
public class StarScript : MonoBehaviour
{
    public int points;
}
