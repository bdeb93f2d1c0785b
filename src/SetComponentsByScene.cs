/*
 * Enables or disables the listed behaviours, particle systems and renderers, depending on whether
 * the current location matches _location. A match applies _isEnable, and any other location
 * applies its opposite. With _isEnable true the objects are on only in that location; with false
 * they are off only there.
 */
using DRARITEC.DormeNo;
using DRARITEC.Model;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

public class SetComponentsByScene : SceneObject
{
    [SerializeField] private Behaviour[] _components;
    [SerializeField] private ParticleSystem[] _particles;
    [SerializeField] private Renderer[] _renderers;
    [SerializeField] private bool _isEnable;
    [SerializeField] private Locations _location;

    [Dependency]
    public GameModel GameModel { get; set; }
    
    private void Start ()
    {
        if (GameModel.CurrentLocation == _location)
        {
            SetComponents(_isEnable);
        }
        else
        {
            SetComponents(!_isEnable);
        }
    }

    private void SetComponents(bool isEnable)
    {
        foreach (var component in _components)
        {
            component.enabled = isEnable;
        }

        // Particle systems are started with Play and halted with Stop, not switched through an
        // enabled flag.
        foreach (var particle in _particles)
        {
            if (isEnable)
            {
                particle.Play();
            }
            else
            {
                particle.Stop();
            }
        }

        foreach (var renderer in _renderers)
        {
            renderer.enabled = isEnable;
        }
        
    }

}
