// 0 good, 1 bad, 2 neutral
public class ConversationBye
{
    public string text;
    public Type type;

    public enum Type
    {
        Good,
        Bad,
        Neutral
    }

    public ConversationBye(string text, string XMLString){
		this.text = text;
		// Matching ignores case through ToUpper. A string matching none of the three cases leaves
		// type at its default, Good, the first enum member.
		switch (XMLString.ToUpper())
		{
			case "BYE_GOOD":
				this.type = Type.Good;break;
			case "BYE_NEUTRAL":
				this.type = Type.Neutral;break;
			case "BYE_BAD":
				this.type = Type.Bad;break;
		}
	}
}
