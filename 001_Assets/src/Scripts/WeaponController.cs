/*
 * Shows a pooled weapon view keyed by weapon id and type, and attaches it to a pivot with zero
 * local position and rotation; logs an error and returns null when Show yields no WeaponView.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using UnityEngine;

public class WeaponController : PooledByTypeController
{
    public WeaponView Show(Weapon model, Transform pivot)
    {
        // weapon_id 7 with weapon_type 2 gives the key "7_2".
        var viewType = model.Template.weapon_id + "_" + model.Template.weapon_type;
        var view = Show(viewType, model) as WeaponView;
        if (view == null)
        {
            Debug.LogError("View type " + model.Template.weapon_id + "_" + model.Template.weapon_type +
                           " is wasn't found!");

            return null;
        }

        view.GameObject.transform.SetParent(pivot);
        view.GameObject.transform.localPosition = Vector3.zero;
        view.GameObject.transform.localEulerAngles = Vector3.zero;

        return view;
    }
}
