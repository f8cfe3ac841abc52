/*
 * Holds the trombone materials that TrombonePuppetController reads at Start to skin its tube and
 * bell.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Security.Policy;

public class TromboneTextureRefs : MonoBehaviour {

	public Material[] trombmaterials=new Material[8];
}
