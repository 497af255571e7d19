/// <summary>
/// Models a gem quarry tile. Its reported output is building level plus one gems when
/// peopleAssigned reaches peopleToOperate, and zero otherwise. On each NewDay where canOperate
/// holds, it produces level plus one gems. It adds one more gem with the probability given by the
/// captain's mine supervisor skill, but only when that skill's level is above zero. For example, a
/// level 2 quarry yields 3 gems a day, or 4 on a bonus roll.
/// </summary>
public class GemQuarryTileStruct : IslandTileStruct {
	public GemQuarryTileStruct() {
	}

	public GemQuarryTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 4) {
	}

	public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
		return new ResourceCostHint.ResourceCostRecord[] {
			new ResourceCostHint.ResourceCostRecord(this.peopleAssigned >= this.peopleToOperate ? this.buildingLevel + 1 : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem"),
		};
	}

	public override void NewDay(int dayNum) {
		if(this.canOperate()) {
			int skillBonus = 0;
			if(Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && UnityEngine.Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects()) {
				skillBonus = 1;
			}
			this.ProduceResource("res_gem", this.buildingLevel + 1 + skillBonus, true);
		}
	}
}
