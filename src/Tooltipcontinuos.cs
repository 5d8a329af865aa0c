using UnityEngine;

public class Tooltipcontinuos : MonoBehaviour
{
    public Tooltip tooltip;
    public Canvas canvas;
   
    // Start is called before the first frame update
    void Start()
    {
        // Initialize parents the tooltip under this canvas and reads its camera.
        tooltip.Initialize(canvas);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
