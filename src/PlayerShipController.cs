/*
 * Gives the player ship a weapon built by WeaponFactory from a CMS id, and fires it from left
 * mouse press to release. Start equips the basic weapon. EquipWeapon destroys any current weapon
 * object, parents the new one to the mount point at zero local offset, and attaches a new
 * WeaponController. Update forwards press and release to that controller through null checks, so
 * input before a weapon exists is ignored.
 */
using UnityEngine;
using CMS;

public class PlayerShipController : MonoBehaviour
{
    [SerializeField] private Transform weaponMountPoint;

    private WeaponView _weapon;
    private WeaponController _weaponController;
    private WeaponFactory weaponFactory = new WeaponFactory();
    
    private const string BasicWeaponId = "CMS/Entities/Weapon/WeaponBasic";
    private const string SpreadWeaponId = "CMS/Entities/Weapons/PlayerSpreadGun";

    private void Start()
    {
        EquipWeapon(BasicWeaponId);
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _weaponController?.StartFiring();
        }

        if (Input.GetMouseButtonUp(0))
        {
            _weaponController?.StopFiring();
        }
    }

    public void EquipWeapon(string weaponId)
    {
        if (_weapon != null)
        {
            // The WeaponController lives on the weapon's own object, so destroying that object
            // removes the old controller too.
            Destroy(_weapon.gameObject);
        }

        _weapon = weaponFactory.Create(weaponId);

        _weapon.transform.SetParent(weaponMountPoint);
        _weapon.transform.localPosition = Vector3.zero;

        _weaponController = _weapon.gameObject.AddComponent<WeaponController>();
        _weaponController.Init(_weapon, null);
    }
}
