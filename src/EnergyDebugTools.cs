/*
 * Debug actions that change the active character's energy by -0.1, -1 or +1 through Energy.Add;
 * each needs the injected GameModel to have an active character.
 */
using UnityDI.SceneObjectBinding;

using DRARITEC.DormeNo;
using DRARITEC.Model;
using UnityDI;

using DRARITEC.Interactivity;
using DRARITEC.Animation;
using UnityEngine;

public class EnergyDebugTools : SceneObject
{
    [Dependency]
    public GameModel GameModel { get; set; }

    public void RemoveEnergyToCurrentCharacter() {
        GameModel.ActiveCharacter.Energy.Add(-.1f);
    }
    
    public void RemoveAllEnergyToCurrentCharacter() {
        GameModel.ActiveCharacter.Energy.Add(-1f);
    }
    
    public void FillEnergyForCurrentCharacter() {
        GameModel.ActiveCharacter.Energy.Add(1f);
    }
}
