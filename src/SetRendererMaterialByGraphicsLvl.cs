/*
 * Gives every listed renderer the low or the normal material once, at Start, according to
 * QualityManager's low-graphics flag; later quality changes do not reach it.
 */
using DRARITEC.DormeNo;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;


public class SetRendererMaterialByGraphicsLvl : SceneObject
{
    [SerializeField] private Material _normalGraphics;
    [SerializeField] private Material _lowGraphics;
    [SerializeField] private Renderer[] _renderers;

    [Dependency]
    public QualityManager QualityManager { get; set; }
    
    private void Start()
    {
        foreach (var renderer in _renderers)
        {
            renderer.material = QualityManager.IsLowGraphicsQuality ? _lowGraphics : _normalGraphics;
        }
    }
}
