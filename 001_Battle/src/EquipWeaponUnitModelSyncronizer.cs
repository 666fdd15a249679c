/*
 * Every frame after Syncronizer is called, moves this object to obj's world position, skipping
 * frames once obj is null or destroyed.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class EquipWeaponUnitModelSyncronizer : MonoBehaviour
{
    public void Syncronizer( GameObject obj )
    {
        this.UpdateAsObservable()
        .Subscribe( _ =>
        {
            if ( obj == null )
            {
                return;
            }

            gameObject.transform.position = obj.transform.position;
        } ).AddTo( this );
    }
}
