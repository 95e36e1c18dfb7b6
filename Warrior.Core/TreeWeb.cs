using System;
using System.Linq;
using System.Collections.Generic;
namespace Warrior.Core
{
    /// The flat talent table built from trunk nodes and the lanes that
    /// fork from them.
    public static class TreeWeb
    {
        /// One tree web entry: id, texts, icon and the bonus it grants.
        public sealed class Node
        {
            internal readonly string Id, Name, Description, Icon;
            internal readonly Bonus Kind;
            internal readonly float Amount;
            public Node(string id, string name, string description, string icon,
                Bonus kind = Bonus.None, float amount = 0) =>
                (Id, Name, Description, Icon, Kind, Amount) = (id, name, description, icon, kind, amount);
        }
        /// One committed fork's flat tail node entries.
        public sealed class Lane
        {
            internal readonly string Parent, Name;
            internal readonly Node[] Nodes;
            public Lane(string parent, string name, params Node[] nodes) =>
                (Parent, Name, Nodes) = (parent, name, nodes);
        }

        /// Reconstruct the table: a root, then four-node branch chains laid
        /// out tier by tier, each lane's tail chained from its parent with
        /// only its final node branch-less.
        public static IReadOnlyList<Talent> Build(Node[] nodes, Lane[] lanes)
        {
            // Trunk talents come first, in node order, and lane talents follow in lane order. byId
            // holds only trunk nodes, so a lane parent must be a trunk id.
            var table = new List<Talent>();
            var byId = new Dictionary<string, Talent>(StringComparer.Ordinal);
            for (var i = 0; i < nodes.Length; i++)
            {
                var n = nodes[i];
                // Node 0 is the root on branch -1. After it the nodes come in groups of four, one
                // group per branch, tiers 1 to 4. For example, i=6 gives branch 1 and tier 2.
                var branch = i == 0 ? -1 : (i - 1) / 4;
                var tier = i == 0 ? 0 : (i - 1) % 4 + 1;
                var forked = Array.Exists(lanes, l => l.Parent == n.Id);
                // Each node's prerequisite is the node before it, except the first node of each
                // group of four, which hangs off the root. The result is one chain per group of
                // four, each starting at the root.
                var t = new Talent(n.Id, n.Name, n.Description,
                    i == 0 ? null : (i - 1) % 4 == 0 ? nodes[0].Id : nodes[i - 1].Id,
                    n.Icon, branch, tier,
                    n.Kind == Bonus.MaximumHealth ? n.Amount : 0f,
                    n.Kind == Bonus.MaximumStamina ? n.Amount : 0f,
                    tier == 4 && !forked, forked, "", 0);
                table.Add(t);
                // A duplicate trunk id overwrites the earlier byId entry, but both talents stay in
                // the table.
                byId[n.Id] = t;
            }
            var ordinals = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (var lane in lanes)
            {
                // Throws KeyNotFoundException if a lane's parent is not a trunk node.
                var head = byId[lane.Parent];
                ordinals.TryGetValue(lane.Parent, out var ordinal);
                // Lanes sharing a parent are numbered 1, 2, 3 and so on, in the order they appear.
                ordinals[lane.Parent] = ++ordinal;
                var ancestor = lane.Parent;
                for (var i = 0; i < lane.Nodes.Length; i++)
                {
                    var l = lane.Nodes[i];
                    table.Add(new Talent(l.Id, l.Name, l.Description, ancestor, l.Icon,
                        head.Branch, head.Tier + 1 + i,
                        l.Kind == Bonus.MaximumHealth ? l.Amount : 0f,
                        l.Kind == Bonus.MaximumStamina ? l.Amount : 0f,
                        i == lane.Nodes.Length - 1, false, lane.Name, ordinal));
                    ancestor = l.Id;
                }
            }
            return Array.AsReadOnly(table.ToArray());
        }

        /// The trunk followed by every lane's nodes, as one flat list.
        public static Node[] Flatten(Node[] trunk, Lane[] lanes)
        {
            // The same order Build uses: the trunk first, then lanes in sequence.
            var all = new List<Node>(trunk);
            foreach (var l in lanes) all.AddRange(l.Nodes);
            return all.ToArray();
        }

        /// Additive node values of a kind among mastered nodes.
        public static float Value(Node[] nodes, Progression state, Bonus bonus)
            => nodes.Where(n => n.Kind == bonus && state.Has(n.Id)).Sum(n => n.Amount);
    }
}
