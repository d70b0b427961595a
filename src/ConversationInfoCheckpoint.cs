using System.Collections.Generic;

/// <summary>
/// Při každém targetu některého z těchto checkpointů se přegeneruje i pole checkpointů a uloží se poslední vybraná možnost u posledního checkpointu
/// </summary>
public class ConversationInfoCheckpoint {

	public string nodeID;				//řeší ukazatel k NPC identifikaci
	public ConversationNodeReaction reaction;	//obsahuje aktuální checkpoint
	public int countPass;				//pro usnadnění práce shromažďuje do sebe, kolikrát byl daný checkpoint procházen
	/// <summary>
	/// Stays 0 until ChooseCheckpoint is called, so a pass before any choice records index 0.
	/// </summary>
	public int lastChoosedOptionIndex;
	public List<int> usedInitialOptions = new List<int>();

	public ConversationInfoCheckpoint(ConversationNodeReaction react) {
		this.nodeID = react.nodeID;
		this.reaction = react;
	}

	public void ResetNode() {
	}

	/// <summary>
	/// Counts every finished pass, but stores each option index only once.
	/// </summary>
	public void NextFinishPass(){
		this.countPass++;			//přidá finální pass do stávajícího chcekpointu
		if (!this.usedInitialOptions.Contains (this.lastChoosedOptionIndex)) {
			this.usedInitialOptions.Add (this.lastChoosedOptionIndex);
		}
	}

	public void ChooseCheckpoint(int optionIndex){	//uloží si vybrànou volbu
		this.lastChoosedOptionIndex = optionIndex;
	}
}
