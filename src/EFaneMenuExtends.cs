/*
 * Menu extension ids are set explicitly, with none at 0, so a default value matches no member.
 */
using UnityEngine;

public enum EFaneMenuExtends
{
   
    RoleLevelUp  = 1020,
    RoleEquip    = 1021,
    RoleShop     = 1022,
    RoleTransfer = 1023,
    RoleInstace  = 1034,
    AddPotion   = 1251,
    RoleSupply = 1025,
    Exercise = 1026
}
