// Stand-in for the Cafe Bazaar in-app billing plug-in (BazaarManager.BazaarIABManager): the component the shop holds a
// reference to; it sells nothing here.
using UnityEngine;

namespace BazaarManager
{
	public class BazaarIABManager : MonoBehaviour
	{
	}
}
