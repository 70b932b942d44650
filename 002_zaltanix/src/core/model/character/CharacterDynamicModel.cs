/*
 * Saved, JSON-mapped state of one character. Level and xp live in JSON-ignored UniRx
 * ReactiveProperty fields that observers can watch, and Newtonsoft serializes the public level and
 * xp wrapper properties by default.
 */
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace zaltanix.core.model.character {

	public class CharacterDynamicModel {

		[JsonProperty]
		public string id;

		[JsonProperty]
		public string templateId;

		[JsonProperty]
		public int fragments;

		[JsonIgnore]
		public ReactiveProperty<int> rxLevel = new ReactiveProperty<int>();

		public int level { get { return rxLevel.Value; } set { rxLevel.Value = value; } }

		[JsonIgnore]
		public ReactiveProperty<int> rxXp = new ReactiveProperty<int>();

		public int xp { get { return rxXp.Value; } set { rxXp.Value = value; } }

		[JsonProperty]
		public int current_health;

		[JsonProperty]
		public string[] equipped_items;

		[JsonProperty]
		public string[] inventories;

	}
}
