// Stand-in for Rewired.ControllerMapEnabler: rule sets, by tag, that enable or disable a player's keyboard and mouse maps by category.
using System.Collections.Generic;

namespace Rewired
{
	public class ControllerMapEnabler
	{
		private readonly List<ControllerMap> _maps;

		public List<RuleSet> ruleSets { get; private set; }

		internal ControllerMapEnabler(List<ControllerMap> maps, List<RuleSet> ruleSets)
		{
			_maps = maps;
			this.ruleSets = ruleSets;
		}

		/// <summary>
		/// Every rule set is applied here, while Rewired applies only the rule sets that are
		/// enabled.
		/// </summary>
		public void Apply()
		{
			foreach (RuleSet ruleSet in ruleSets)
			{
				foreach (Rule rule in ruleSet.rules)
				{
					foreach (ControllerMap map in _maps)
					{
						if (map.controllerType != ControllerType.Joystick && map.categoryId == rule.categoryId)
						{
							map.enabled = rule.enable;
						}
					}
				}
			}
		}

		public class RuleSet
		{
			public string tag { get; private set; }
			public List<Rule> rules { get; private set; }

			internal RuleSet(string tag, List<Rule> rules)
			{
				this.tag = tag;
				this.rules = rules;
			}
		}

		public class Rule
		{
			internal readonly int categoryId;

			public bool enable { get; set; }

			internal Rule(int categoryId)
			{
				this.categoryId = categoryId;
				enable = true;
			}
		}
	}
}
