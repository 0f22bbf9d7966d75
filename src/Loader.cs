using UnityEngine;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    public float rotateSpeed = 200f;
    private RectTransform rectComponent;
    private Image imageComp;

    // Use this for initialization
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();

    }

    // Update is called once per frame
    void Update()
    {
        // A negative z angle spins clockwise; deltaTime makes rotateSpeed degrees per second, e.g.
        // 200.
        rectComponent.Rotate(0f, 0f, -(rotateSpeed * Time.deltaTime));
    }
}
