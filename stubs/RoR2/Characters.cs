// Stand-in for the game's characters in a run (RoR2): bodies, health, inventory, items and the
// global events that the game raises for them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public static class GlobalEventManager
    {
        public static Action<DamageReport> onServerDamageDealt, onCharacterDeathGlobal;
        public static Action<CharacterBody> onCharacterLevelUp, onShrineOfChanceFailed;
        public static Action<CharacterBody, float> onCharacterHealed;
        public static Action<CharacterBody, ItemIndex> onItemGiven;
        public static Action onHoldoutZoneCharged, onMithrixDefeated;

        internal static void Reset()
        {
            onServerDamageDealt = onCharacterDeathGlobal = null;
            onCharacterLevelUp = onShrineOfChanceFailed = null;
            onCharacterHealed = null;
            onItemGiven = null;
            onHoldoutZoneCharged = onMithrixDefeated = null;
        }
    }

    public class DamageReport
    {
        public CharacterBody victimBody;
        public float damageDealt;
    }

    public class CharacterBody : MonoBehaviour
    {
        // The bodies alive in the run.
        public static readonly List<CharacterBody> instancesList = new List<CharacterBody>();
        public static Action<CharacterBody> onBodyStartGlobal;

        public HealthComponent healthComponent;
        public BodyIndex bodyIndex = BodyIndex.None;
        public int skinIndex;
        public int level = 1;
        internal float lastDamageTime = float.NegativeInfinity;

        public bool outOfCombat => Time.time - lastDamageTime >= 5f;

        public void LevelUp()
        {
            level++;
            GlobalEventManager.onCharacterLevelUp?.Invoke(this);
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public CharacterBody body;
        public float fullHealth, fullShield, health, shield;

        public float fullCombinedHealth => fullHealth + fullShield;
        /// <summary>
        /// The game also counts barrier in combined health; this stub has none.
        /// </summary>
        public float combinedHealthFraction => (health + shield) / fullCombinedHealth;
        public bool alive => health > 0;

        // Shield takes the damage first; the body dies when health reaches zero.
        public void TakeDamage(float damage)
        {
            // The game's TakeDamage takes a DamageInfo and applies armor and barrier; this one
            // takes a bare amount, with shield and then health absorbing it.
            bool wasAlive = alive;
            float toShield = Math.Min(shield, damage);
            shield -= toShield;
            health = Math.Max(0, health - (damage - toShield));
            body.lastDamageTime = Time.time;
            var report = new DamageReport { victimBody = body, damageDealt = damage };
            GlobalEventManager.onServerDamageDealt?.Invoke(report);
            if (wasAlive && !alive)
            {
                CharacterBody.instancesList.Remove(body);
                GlobalEventManager.onCharacterDeathGlobal?.Invoke(report);
            }
        }

        public void Heal(float amount)
        {
            // Unlike the game's Heal, this takes no proc chain mask or non-regen flag and returns
            // nothing.
            health = Math.Min(fullHealth, health + amount);
            GlobalEventManager.onCharacterHealed?.Invoke(body, amount);
        }
    }

    public class Inventory : MonoBehaviour
    {
        public void GiveItem(ItemIndex itemIndex) => GlobalEventManager.onItemGiven?.Invoke(GetComponent<CharacterBody>(), itemIndex);
    }

    public enum ItemIndex
    {
        None = -1
    }

    public enum ItemTier
    {
        Tier1,
        Tier3
    }

    public class ItemDef : ScriptableObject
    {
        public ItemTier tier;
    }

    public static class ItemCatalog
    {
        internal static ItemDef[] itemDefs = new ItemDef[0];

        public static ItemDef GetItemDef(ItemIndex itemIndex) => (int)itemIndex >= 0 && (int)itemIndex < itemDefs.Length ? itemDefs[(int)itemIndex] : null;

        public static ItemIndex FindItemIndex(string itemName) => (ItemIndex)Array.FindIndex(itemDefs, def => def.name == itemName);
    }
}
