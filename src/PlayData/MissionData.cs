/*
 * Holds the set of cleared mission identifiers, each kept once.
 */
using System.Collections.Generic;

namespace Kowaris_ex.PlayData {
	class MissionData {
		public HashSet<string> ClearedMissions { get; set; } = new HashSet<string>();
	}
}
