using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class ProgressSlide : MonoBehaviour
{
    /// <summary>
    /// progress runs from 0 to 1.
    /// </summary>
    public void UpdateProgress(float progress)
    {
        GetComponent<Slider>().value = progress;
    }
}
