/*
 * Keeps one fixed table of siege warbands and three lookups over it. There are eight region tiers,
 * 0 to 7. Each tier has three regular warbands and one entry built with a leading true, which is
 * the blood-moon one. Get returns a named warband or falls back to the tier's first regular one.
 * Blood returns the tier's blood-moon entry and leans on Get when there is none. Choose filters
 * the tier's regular warbands through a caller predicate, then picks one by an unsigned roll while
 * steering away from the previous id. None of the methods change the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warrior.Core
{
    /// <summary>
    /// Every query scans All in its declared order. Reordering entries changes which warband Get
    /// falls back to and which warband a given roll picks in Choose. Some entries, such as
    /// greenwood or jotunmarch, pass an empty troop array while the rest list explicit troops built
    /// with T.
    /// </summary>
    public static class SiegeWarbands
    {
        // Every roster is a handful of tough enemies and a pack: enough to read as
        // an army, but bounded, because a fight has to end.
        private static SiegeTroop T(string prefab, int count) => new SiegeTroop(prefab, count);

        /// Siege themes by region tier: a few warbands for each tier, plus one
        /// blood-moon warband per tier.
        public static readonly IReadOnlyList<SiegeWarband> All = Array.AsReadOnly(new[]
        {
            // 0 — The Greenwood Holds
            new SiegeWarband(0,"greenwood","Greenwood Kin","army_theelder","Greydwarf_Shaman","The Greenwood Caller","A woodland warband gathers. Greydwarfs and greylings approach.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(0,"bramble","Bramble Mob","army_theelder","Greydwarf","The Bramblechief","A bramble mob gathers. A crowd of greylings approaches.",new[]{T("Greyling",8),T("Greydwarf",2)}),
            new SiegeWarband(0,"wildwood","Wildwood Stampede","army_eikthyr","Boar","Old Bristletusk","The wildwood stirs. Boars and necks gather outside the outpost.",new[]{T("Boar",4),T("Neck",6)}),
            // 1 — The Black Forest
            new SiegeWarband(1,"rootbreakers","Rootbreakers","army_theelder","Greydwarf_Elite","The Rootbreaker","A forest warband gathers. Brutes and a shaman march with the greydwarfs.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(1,"barrow","Barrow Guard","skeletons","Skeleton","The Barrow Captain","Bones rattle in the forest. A skeleton warband gathers.",new[]{T("Skeleton",10)}),
            new SiegeWarband(1,"trolltrail","Troll Trail","foresttrolls","Troll","The Stonebreaker","Heavy footsteps approach. Trolls lead a small greydwarf escort.",new[]{T("Troll",2),T("Greydwarf",4)}),
            // 2 — The Swamp
            new SiegeWarband(2,"mire","Mire Guard","army_bonemass","Draugr_Elite","The Mire Captain","The dead gather. Draugr and skeletons approach.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(2,"rotwater","Rotwater Host","blobs","Blob","The Rotheart","The mire bubbles. Blobs and skeletons gather; beware poison.",new[]{T("Blob",5),T("Skeleton",4)}),
            new SiegeWarband(2,"cinderwake","Cinderwake","surtlings","Surtling","The Embercaller","Embers gather in the swamp. Surtlings approach with skeletal escorts.",new[]{T("Surtling",4),T("Skeleton",4)}),
            // 3 — The Mountains
            new SiegeWarband(3,"rime","Rime Pack","wolves","Fenring","The Rime Stalker","Howls gather on the slopes. A wolf pack approaches.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(3,"moonfang","Moonfang Cult","hildirboss2","Fenring_Cultist","The Moonfire Keeper","The mountain cult gathers. Fenrings and a fire-wielding cultist approach.",new[]{T("Fenring",3),T("Fenring_Cultist",1),T("Wolf",2)}),
            new SiegeWarband(3,"frostwing","Frostwing Hunt","army_moder","Hatchling","The Frostwing Elder","Wings circle above. Drakes and wolves gather; prepare to fight at range.",new[]{T("Hatchling",3),T("Wolf",3)}),
            // 4 — The Plains
            new SiegeWarband(4,"warcallers","Warcallers","army_goblin","GoblinBrute","The Warcaller","A fuling warband gathers. Berserkers and a shaman march with it.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(4,"emberspears","Emberspears","army_goblin","GoblinShaman","The Ashspeaker","Fuling shamans gather their raiders. Watch for shields and fire.",new[]{T("Goblin",8),T("GoblinShaman",2)}),
            new SiegeWarband(4,"thunderhooves","Thunderhooves","army_goblin","Lox","The Thunderhoof","The plains tremble. Lox and fuling raiders gather.",new[]{T("Lox",2),T("Goblin",6)}),
            // 5 — The Mistlands
            new SiegeWarband(5,"brood","Brood Host","army_seekers","SeekerBrute","The Brood Warden","The brood gathers. Seekers, hatchlings and a soldier approach.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(5,"bloodswarm","Bloodswarm","army_seekers","Seeker","The Bloodwing","The mist crawls. Ticks approach beneath a seeker escort.",new[]{T("Tick",6),T("Seeker",3)}),
            new SiegeWarband(5,"ironbrood","Ironbrood","army_seekers","SeekerBrute","The Ironcarapace","Heavy shells scrape in the mist. Soldiers lead the brood.",new[]{T("SeekerBrute",2),T("SeekerBrood",8)}),
            // 6 — The Ashlands
            new SiegeWarband(6,"charred","Charred Legion","army_charred","Charred_Melee","The Cinder Captain","The charred gather. Warriors, twitchers and archers approach.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(6,"ashbow","Ashbow Company","army_charred","Charred_Archer","The Ashbow Marshal","Ash bows are drawn. Archers gather behind a twitcher screen.",new[]{T("Charred_Archer",5),T("Charred_Twitcher",3)}),
            new SiegeWarband(6,"cinderfang","Cinderfang Hunt","army_charred","Asksvin","The Cinderfang","The ashlands stir. Asksvin charge with charred escorts.",new[]{T("Asksvin",2),T("Charred_Melee",2),T("Charred_Twitcher",4)}),
            // 7 — The Deep North
            new SiegeWarband(7,"northbound","Northbound Host","army_elakingar","Fenring","The Northbound Warlord","The northern host gathers. Elakings and their kin approach.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(7,"jotunmarch","Jotun March","army_jotuns","JotunWarrior","The Winterbreaker","Giant footsteps shake the snow. Jotun warriors and elakings gather.",Array.Empty<SiegeTroop>()),
            new SiegeWarband(7,"lanternhost","Lantern Host","army_elakingar","ElakingLantern","The Pale Lantern","Strange lanterns gather in the snow. Elakings follow their light.",new[]{T("ElakingLantern",5),T("Elaking",8)}),
            // Blood Moon
            new SiegeWarband(true,0,"blood_meadows","Bloodmoon Kin","army_theelder","Greydwarf_Elite","The Crimson Caller","The red moon calls the woods to war. A great warband is already moving.",new[]{T("Greydwarf",10),T("Greyling",8)}),
            new SiegeWarband(true,1,"blood_forest","Bloodmoon Wilds","army_theelder","Troll","The Crimson Stonebreaker","The red moon drives the forest at you. Shamans march with the horde.",new[]{T("Greydwarf",8),T("Greydwarf_Shaman",3),T("Skeleton",6)}),
            new SiegeWarband(true,2,"blood_swamp","Bloodmoon Dead","army_bonemass","Draugr_Elite","The Crimson Mire Lord","The red moon raises the mire. The dead come in numbers.",new[]{T("Draugr",8),T("Blob",5),T("Skeleton",6)}),
            new SiegeWarband(true,3,"blood_mountain","Bloodmoon Howl","wolves","Fenring_Cultist","The Crimson Moonfire","The red moon sets the peaks howling. The whole pack is coming.",new[]{T("Fenring",6),T("Wolf",8),T("Hatchling",3)}),
            new SiegeWarband(true,4,"blood_plains","Bloodmoon Warhost","army_goblin","GoblinBrute","The Crimson Warcaller","The red moon musters the plains. A war host approaches under shaman fire.",new[]{T("Goblin",10),T("GoblinShaman",3),T("Lox",2)}),
            new SiegeWarband(true,5,"blood_mist","Bloodmoon Brood","army_seekers","SeekerBrute","The Crimson Warden","The red moon wakes the brood. The mist is full of them.",new[]{T("Seeker",5),T("SeekerBrood",8),T("Tick",6)}),
            new SiegeWarband(true,6,"blood_ash","Bloodmoon Pyre","army_charred","Charred_Melee","The Crimson Cinder","The red moon lights the ash. Warriors and archers advance together.",new[]{T("Charred_Melee",6),T("Charred_Archer",5),T("Charred_Twitcher",6)}),
            new SiegeWarband(true,7,"blood_north","Bloodmoon March","army_elakingar","JotunWarrior","The Crimson Winterbreaker","The red moon marches the north. Lanterns burn ahead of the host.",new[]{T("Elaking",10),T("ElakingLantern",4),T("Fenring",4)}),
        });

        /// The requested warband of a region, else its first of that tier.
        public static SiegeWarband Get(int tier, string id)
            => All.FirstOrDefault(w => w.Tier == tier && w.Id == id) ?? All.First(w => w.Tier == tier && !w.Blood);

        /// <summary>
        /// Every tier 0 to 7 has a blood-moon entry, so the fallback is reached only for other
        /// tiers. For example, tier 3 gives blood_mountain. Passing null to Get matches no id, so
        /// the fallback would be the tier's first regular warband. For a tier with no entries at
        /// all, Get's First call throws InvalidOperationException.
        /// </summary>
        public static SiegeWarband Blood(int tier)
            => All.FirstOrDefault(w => w.Tier == tier && w.Blood) ?? Get(tier, null);

        /// A warband of the region picked by the roll among those the caller
        /// allows, avoiding the previous one while another is left.
        public static SiegeWarband Choose(int tier, string previous, uint roll, Func<SiegeWarband, bool> available)
        {
            // Blood-moon entries are never candidates here. The predicate is called once per
            // regular warband of the tier, in table order, and the pool keeps that order.
            var pool = All.Where(w => w.Tier == tier && !w.Blood && available(w)).ToArray();
            // When the predicate rejects every warband, the result ignores it. No id in the table
            // is empty, so Get falls back to the tier's first regular warband, which may be one
            // the caller did not allow.
            if (pool.Length == 0) return Get(tier, "");
            // Drops the previous warband so the same theme does not repeat back to back. A null or
            // unknown previous id removes nothing.
            var fresh = pool.Where(w => w.Id != previous).ToArray();
            // The previous warband is kept only when it is the sole candidate, so a pool of one
            // still returns it.
            if (fresh.Length > 0) pool = fresh;
            // The roll is reduced modulo the pool size, so the index is always in range and fits
            // in an int. For example, with all three tier 4 warbands allowed and previous
            // "warcallers", the pool is emberspears and thunderhooves. A roll of 7 gives 7 % 2 =
            // 1, which is thunderhooves.
            return pool[(int)(roll % (uint)pool.Length)];
        }
    }
}
