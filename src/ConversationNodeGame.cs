/*
 * A conversation option that starts a minigame instead of leading directly to a reaction.
 * GetReaction yields null, and the node type reports Game.
 */
using static MiniGame;
public class ConversationNodeGame : ConversationNodeOption
{
	public int difficulty; //uchovává obtížnost levelu ve smyslu parnamteru
	public string gameText;
	public float profit = 10f;		//pro game_types: balance =5
	public GameType gameType = GameType.normal;



    public ConversationNodeGame() { }



    public override ConversationNodeReaction GetReaction()
    {
        return null;
    }

    protected override BaseConversationNode.NodeType getNodeType(){
        return NodeType.Game;
    }
}
