/// <summary>
/// What the skills get from the actions of the player. The amounts come from the golden config's
/// skill section. Experience is buffered for the notification through GUIManager.RecieveExp
/// before the skill takes it, so a level-up shows together with the experience that caused it.
/// </summary>
public static class SkillActions
{
    /// <summary>
    /// Experience by the result of a minigame of the skill. Null and BACK give nothing, and so do
    /// skills without a minigame reward (LockPicking, NOTHING).
    /// </summary>
    public static void EndMiniGame(Skill.Type type, MiniGame.Result result)
    {
        GameConfiguration.GameConfigurationData.SkillConfigMinigame reward = GetMinigameReward(type);
        if (reward == null)
        {
            return;
        }
        int exp;
        switch (result)
        {
            case MiniGame.Result.excellent:
                exp = reward.expForExcelent;
                break;
            case MiniGame.Result.good:
                exp = reward.expForGood;
                break;
            case MiniGame.Result.neutral:
                exp = reward.expForNeutral;
                break;
            case MiniGame.Result.bad:
                exp = reward.expForBad;
                break;
            default:
                exp = 0;
                break;
        }
        GiveExp(type, exp);
    }

    public static void StepInConversation()
    {
        GiveExp(Skill.Type.Talk, GameConfiguration.goldenConfig.skill.expForStepInConversation);
    }

    public static void StepInRubbin()
    {
        GiveExp(Skill.Type.Bufeting, GameConfiguration.goldenConfig.skill.expForStepInRubbin);
    }

    /// <summary>
    /// How many of the bin's free cells (those without shrapnel) hold garbage: the basic share
    /// without a Bufeting mastery, the expert share with the expert one and the master share with
    /// the master one. Example: 49 cells, 10 shrapnels and 50% give 19.
    /// </summary>
    public static int GetCountGarbages(uint size, uint countShrapnels)
    {
        GameConfiguration.GameConfigurationData.SkillConfig config = GameConfiguration.goldenConfig.skill;
        int percent;
        switch (Character.GetSkill(Skill.Type.Bufeting).actualMasteris)
        {
            case -1:
                percent = config.basicPercentOfGarbage;
                break;
            case 0:
                percent = config.expertPercentOfGarbage;
                break;
            default:
                percent = config.masterPercentOfGarbage;
                break;
        }
        int freeCells = size > countShrapnels ? (int)(size - countShrapnels) : 0;
        return freeCells * percent / 100;
    }

    /// <summary>
    /// A successful steal (good or excellent) of an item costs morale; a failed one costs
    /// nothing.
    /// </summary>
    public static void SuccessSteal_MoraleSanction(BaseItem item, MiniGame.Result result)
    {
        if (item == null)
        {
            return;
        }
        if (result == MiniGame.Result.good || result == MiniGame.Result.excellent)
        {
            Character.Instance.morale.ChangeBaseValue(GameConfiguration.goldenConfig.skill.stealMoraleSanction, true);
        }
    }

    static GameConfiguration.GameConfigurationData.SkillConfigMinigame GetMinigameReward(Skill.Type type)
    {
        GameConfiguration.GameConfigurationData.SkillConfig config = GameConfiguration.goldenConfig.skill;
        switch (type)
        {
            case Skill.Type.Talk:
                return config.reward_Talk;
            case Skill.Type.Stealing:
                return config.reward_Stealing;
            case Skill.Type.Trading:
                return config.reward_Trading;
            case Skill.Type.Begging:
                return config.reward_Begging;
            case Skill.Type.Crafting:
                return config.reward_Crafting;
            case Skill.Type.Bufeting:
                return config.reward_Bufeting;
            default:
                return null;
        }
    }

    static void GiveExp(Skill.Type type, int exp)
    {
        if (exp <= 0)
        {
            return;
        }
        GUIManager.RecieveExp(type, exp);
        Character.GetSkill(type).AddExp(exp);
    }
}
