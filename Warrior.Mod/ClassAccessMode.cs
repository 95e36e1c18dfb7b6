/*
 * Two fixed-value access routes, Oathstone as 0 and MenuButton as 1.
 */
namespace Warrior.Mod;

public enum ClassAccessMode{Oathstone=0,MenuButton=1}
