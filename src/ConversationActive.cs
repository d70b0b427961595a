using System.Collections.Generic;
using UnityEngine;
using static MiniGame;
using System.Linq;

[System.SerializableAttribute]
public class ConversationActive
{
    public int patiencePoints;		//trpělivost - příjemce může zabrat při určitém vztahu na konci konverzaci
	public int angryTime;
	public int reputation;
	public ConversationNodeReaction currentReaction;
    public List<ConversationNodeOption> currentOptions;
    public ConversationTree myConversationTree;
	public int lastShopSeed;		//pro vypnutí shopu bude nastaven na -2
	/// <summary>
	/// Checkpoint reactions from the root to the current one. Backward jumps pop from it, and Pop
	/// or Peek on an empty stack throws InvalidOperationException.
	/// </summary>
	public static Stack<ConversationNodeReaction> stackCheckpoints = new Stack<ConversationNodeReaction>();
	public ConversationInfoCheckpoint rootCheckpoint;
	public bool isHobo;
	public ConversationNodeGame currentNodeGameOption;
	public int hFactor = 50;
	public static PlaceOfInterest.PlaceType placeType = PlaceOfInterest.PlaceType.Null;	//hraci se nachazi v danem poi

	[System.NonSerializedAttribute]
	public ITalkable myNPC;

	public ConversationActive(ITalkable npc, HoboNPCData hoboData = null){
		this.myNPC = npc;
		this.myConversationTree = ConversationManager.GetConversation(npc.Archetype());
		this.lastShopSeed = Character.GetDefaultShopSeed(npc.Archetype());
		// True for every char type except NPC, not only Hobo. Hobo data below is copied only for
		// Hobo.
		this.isHobo = npc.GetCharType() != NPCAttributes.CharType.NPC;
		// Needs myConversationTree already set. The default seed set above survives only if it is
		// -2; otherwise ResetConversation turns it into -1.
		this.ResetConversation();
		//pokud se jedna o bezdomovce, nahraj si jeho udaje z pameti
		if (npc.GetCharType()==NPCAttributes.CharType.Hobo) {

			this.reputation = 0;
			// Copied after the reset so the stored hobo values replace the zeroed ones.
			this.lastShopSeed = hoboData.lastShopSeed;
			this.patiencePoints = hoboData.patiencePoints;
			this.angryTime = hoboData.angryTime;
		}
	}
	//load constructors
	public ConversationActive(ITalkable _npc, int _angryTime, int _patiencePoints, int _reputation, int _lastShopSeed):this(_npc, (HoboNPCData)null) {
		this.patiencePoints = _patiencePoints;
		this.angryTime = _angryTime;
		this.reputation = _reputation;
		this.lastShopSeed = _lastShopSeed;

	}
	
	public bool IsAngry(){
		if (!this.isHobo)
			return false;
		// Angry only while the current time is strictly below angryTime.
		if (GameTime.getTime() < this.angryTime)		//pokud jeste nevysel casovy limit
			return true;
		return false;
	}

	

	/// <summary>
	/// Changes the angry.
	/// </summary>
	/// <param name="_angry">If set to <c>true</c> angry.</param>
	public void ChangeAngry(bool _angry){
		if(!this.isHobo)
			return;
		// Anger already running is extended from its end, otherwise it starts now. With angryTime
		// = now + 10 and a default of 30, it becomes now + 40.
		if (_angry){
			if (this.IsAngry()) {
				this.angryTime += Character.GetDefaultAngryTime(this.myNPC.Archetype());
			} else {
				this.angryTime = GameTime.getTime() + Character.GetDefaultAngryTime(this.myNPC.Archetype());
			}
		} else {
			// One below the current time makes IsAngry false at once.
			this.angryTime = GameTime.getTime() - 1;		//pokud mu uz nejsem angry, nastav cas o sekundu zapet 
		}
		// Only Hobo keeps the value in its stored data; other non-NPC types hold it here only.
		if (this.myNPC.GetCharType() == NPCAttributes.CharType.Hobo)
			Character.GetHoboData(this.myNPC.Archetype()).angryTime = angryTime;							//uloz ti to k bezdomovci 
	}

      
 
	/// <summary>
	/// Changes the reputation.
	/// </summary>
	public void ChangeReputation(int val){
		// A zero change does nothing, including no GUI update and no notification.
		if (val != 0) {
			Character.ChangeReputation(this.myNPC.Archetype(), this, val);

            if (GUIManager.GUIConversation.isActive) 
			    GUIManager.GUIConversation.ActualizeReputationSlider(val);
			// A zero change re-clamps patience against the maximum for this conversation after the
			// reputation change, and shows any difference.
			this.ChangePatiencePoints(0);
			NotificationManager.ChangeReputation(val);
		}
	}

    /// <summary>
    /// Gets the start BT.
    /// </summary>
    /// <returns>The start BT.</returns>
    public int GetDefaultBT(){	//nakytl pocatecni hodnotu pro bezdomovce  
		return Character.GetDefaultPatiencePoints(this.myNPC.Archetype(), this);
	}

	/// <summary>
	/// Keyed by nodeID. The root is never stored here; it lives in rootCheckpoint.
	/// </summary>
	public Dictionary<string, ConversationInfoCheckpoint> checkpoints{
		private get; set;
	}

	public void ResetConversation(){
        this.angryTime = 0;
		this.reputation = 0;
		if (this.lastShopSeed != -2)	//pokud si shop nezavrel
			this.lastShopSeed = -1;
        this.checkpoints = new Dictionary<string, ConversationInfoCheckpoint>(); //vynuluj plochu checkpointů
        this.rootCheckpoint = new ConversationInfoCheckpoint(this.myConversationTree.firstNode); //přidej k vynulování rootCheckpoint
	
	}

	/// <summary>
	/// Zmeni trpelivost NPC v povolenem rozsahu a zobrazi zmenu
	/// </summary>
	public void ChangePatiencePoints(int value){
		// Clamps to the range 0 to max, and the GUI gets the change actually applied. With
		// patience 3 and value -5, patience becomes 0 and the GUI gets -3.
		int oldPatience = this.myNPC.GetPatiencePoints();
		int newPatience = Mathf.Clamp(oldPatience + value, 0, Character.GetMaxPatiencePoint(this));
		this.myNPC.SetPatiencePoints(newPatience);
		GUIManager.GUIConversation.ChangeBT(newPatience - oldPatience);
	}

	/// <summary>
	/// Pocatecni funkce pro konverzaci
	/// </summary>
	public void InitConversation(){
		ConversationActive.stackCheckpoints.Clear();	//vycisti zasobnik checkpointu!!!
		// The root sits at the bottom, so final jumps back to it can always find it.
		ConversationActive.StackCheckpointsPush(this.myConversationTree.firstNode);  //prvni reakci pridej do checkpointu!!!
        this.currentReaction = this.myConversationTree.firstNode;		//inicializuj konverzaci
		this.currentReaction.showText = ConversationManager.GetText(this.currentReaction.nodeID, this.currentReaction.text);
		// currentReaction is passed by ref and may be replaced by the reaction its redirect points
		// to.
		this.currentOptions = this.GetOptionsFromReaction(ref this.currentReaction,out _, out _);	  //ziskej aktualni volby z prvni reakce
		GUIManager.GUIConversation.ShowReaction(0, false);		//zobraz GUI konverzace - parametr je ignorovaný
	}
    /// <summary>
    /// Checkpoint pushing into stack
    /// </summary>
    /// <param name="react"></param>
	public static void StackCheckpointsPush(ConversationNodeReaction react){				//uloz checkpoint
       ConversationActive.stackCheckpoints.Push(react);
    }

	public static ConversationNodeReaction StackCheckpointsPop(){						//vyjme ze zasobniku verbalni konverzaci ktera je jiz uzavřena
		ConversationNodeReaction cokoliPop = ConversationActive.stackCheckpoints.Pop(); //vyjmi verbalni konverzaci ze zasobniku
		return cokoliPop;
	}

    #region G A M E
    /// <summary>
    /// Applies every reaction whose condition matches the result, not only the first; the last
    /// match is the one left current.
    /// </summary>
    public void SelectResult(MiniGame.Result result){
		bool answered = false;
		for (int i=0; i< this.currentNodeGameOption.reactions.Count; i++)
		{
			if(this.currentNodeGameOption.reactions[i].MeetsCondition(result)){
				answered = true;
				this.currentReaction = this.currentNodeGameOption.reactions[i];
				if(this.currentReaction.isCheckpoint){		//pokud je nová reakce checkpointem
					ConversationInfoCheckpoint cok = this.GetInfoCheckpoint(currentReaction.nodeID);
					// Registers checkpoint info only; unlike GetReactionFromOption, this does not
					// push the reaction onto the stack.
					if (cok == null){
                        cok = this.AddInfoCheckpoint(currentReaction); 
					}
				}
				this.currentReaction.showText = ConversationManager.GetText(currentReaction.nodeID, currentReaction.showText);
				this.currentOptions = this.GetOptionsFromReaction(ref this.currentReaction, out var myReward, out var reactionBT);
				this.hFactor += this.currentReaction.hFactor;
				this.hFactor += this.currentNodeGameOption.hFactor;
				// The game option's patience and the reaction's patience are applied together as
				// one change.
				this.ChangePatiencePoints(this.currentNodeGameOption.patiencePoints + reactionBT);
				this.UseRewards(null, myReward);
				this.SpawnForceItem(this.currentReaction);
				this.currentReaction.Print(this.currentOptions);
				GUIManager.GUIConversation.isInAnimation = false;
				GUIManager.GUIConversation.ShowReaction(0, true);
			}
		}
		// No reaction for this result (a neutral one, say): the leave-only fallback, as SelectOption gives when no route is found.
		if (!answered)
		{
			this.currentReaction = this.NoAvailableReaction(this.currentReaction, this.currentNodeGameOption);
			this.currentOptions = this.currentReaction.options;
			GUIManager.GUIConversation.isInAnimation = false;
			GUIManager.GUIConversation.ShowReaction(0, true);
		}
	}
    #endregion

    public void SelectOption(int index){
		// The index addresses currentReaction.options, which can differ from currentOptions after
		// a redirect.
		this.SelectOption(this.currentReaction.options[index], index);
	}

	public void SelectOption(ConversationNodeOption myOption, int index){
        
        if (myOption.isLast)
        {
            // A last option always ends a non-hobo talk, but ends a hobo talk only from the root
            // reaction; otherwise it is handled like any other option.
            if (!isHobo || (isHobo && currentReaction.nodeID == myConversationTree.firstNode.nodeID))
            {
                // Patience is zeroed unless the option's tree is a hobo tree.
                if (!myOption.conversationTree.isHobo)
                    myNPC.SetPatiencePoints(0);
                GUIManager.GUIConversation.AnimationCloseConversation();
                return;                                     //odchod z konverzace
            }
        }
		//musi prvne provest kontroly, protoze se muze jednat o items, ktere maji dopad na dalsi reakce a volby
		if (myOption.isShop) {
			this.ChangePatiencePoints(myOption.patiencePoints);
			GUIManager.CreateGUISheet(GUISheetBasePrimaryManager.Category.Shop);
			return;
		}
		// Must run before currentReaction changes, because it records the choice on the reaction
		// being left.
		this.SaveOptionToCheckpoint(myOption, currentReaction);
		bool acceptedOption = false;						//nastavı se na true, pokud nás vezme NPC zanet a nastaví se nový CURRENT reaction
		List<ConversationReward> myReward = new List<ConversationReward>();
		int reactionBT = 0;

        // A negative option value is a cost that the current patience must cover: -4 needs at
        // least 4. Zero or positive values always pass, since patience never drops below 0.
        if (this.myNPC.GetPatiencePoints() >= -myOption.patiencePoints)
        { //pokud stačí trpělivost
            if (myOption.GetNodeType() == BaseConversationNode.NodeType.Game)
            {//pokud jde o konverzačni hru

                // The reaction stays as it is. SelectResult continues once the game reports a
                // result, so no reaction is shown now.
                this.currentNodeGameOption = (ConversationNodeGame)myOption;
                GUIManager.GUIConversation.ShowGame(this.currentNodeGameOption);
                acceptedOption = false; //v momente je čekáno na výsledek z hry
            }
            else
            {//jinak je vše v pořádku
                ConversationNodeReaction prevReaction = this.currentReaction; //uložím předchozí reakci pro moznost chyby

                this.currentReaction = this.GetReactionFromOption(myOption);
                if (this.currentReaction == null)
                { 	//načti konverzaci z checkpointů (pokud nenajde nový node value je null)
                    // Null means no route was found. The fallback offers only a leave option and
                    // gives no reaction rewards or patience.
                    this.currentReaction = this.NoAvailableReaction(prevReaction, myOption);
                    this.currentOptions = this.currentReaction.options;
                    myReward = new List<ConversationReward>();
                    reactionBT = 0;
                }
                else
                {
                    this.currentOptions = this.GetOptionsFromReaction(ref this.currentReaction, out myReward, out reactionBT);
                }
                this.ChangePatiencePoints(myOption.patiencePoints + reactionBT);

                if (myOption.shakeIt || currentReaction.shakeIt)
                    GUIManager.GUIConversation.ShakeBT();
                acceptedOption = true;
            }
        }
        else
        {	//jinak jde o odmitnuti
            GUIManager.GUIConversation.ShakeBT();
            this.ChangePatiencePoints(-this.myNPC.GetPatiencePoints());		//uber mu veskerou trpěivost

            // The bye text is picked by the hFactor gathered so far.
            this.currentReaction = this.CreateEndReaction();				//vrat odmitaci
            myReward = this.currentReaction.rewards;						//node bez moznosti requited columns
            this.currentOptions = this.currentReaction.options;
            acceptedOption = true; 										//je vlastně true ale jde mu o to, že se odměny
        }
        // Added on every selection, including refusals and game options; CreateEndReaction reads
        // the total.
        this.hFactor += this.currentReaction.hFactor;
        this.hFactor += myOption.hFactor;
        
        
        // The option's own rewards are passed even when myReward stays empty, as with game
        // options.
        this.UseRewards(myOption, myReward);
        this.SpawnForceItem(this.currentReaction);
        if (this.isHobo)
        {
        }
        else
        {
            SkillActions.StepInConversation();
        }
        if (acceptedOption)		//jestli variace hovoru byla akceptovana(pokud nevylezlo game), tak ukaze dalsi reakci
            GUIManager.GUIConversation.ShowReaction(index, true);



    }





	void UseRewards(ConversationNodeOption option, List<ConversationReward> reactRew){
		
		NotificationManager.AddRewardFromConversation(option, reactRew);
	}

	void SpawnForceItem(ConversationNodeReaction react){
		if (react.forceItems.Count != 0){
			for (int i=0; i<react.forceItems.Count; i++){
				react.forceItems[i].SpawnItem(); 			//forceItems je pole a musí se projít napříč
			}
		}
	}

	public void SaveOptionToCheckpoint(ConversationNodeOption option, ConversationNodeReaction checkpointReaction){ //checkpointy není třeba u reakcí
		// Permanent options and non-checkpoint reactions are never recorded.
		if (!checkpointReaction.isCheckpoint || option.isPermanent) //pokud reakce reakce není checkpoint nebo je to permanentní volba
			return;
		ConversationInfoCheckpoint cok = this.AddInfoCheckpoint(checkpointReaction);
		cok.ChooseCheckpoint(option.index); //ulož si aktuální checkpoint
	}

	ConversationNodeReaction CreateEndReaction(){
		ConversationBye.Type tempType;

		// Below 30 is Bad, 80 or more is Good, anything between is Neutral; the starting value 50
		// gives Neutral.
		if (this.hFactor < 30) {
			tempType = ConversationBye.Type.Bad;
		} else if (this.hFactor >= 80) {
			tempType = ConversationBye.Type.Good;
		} else {
			tempType = ConversationBye.Type.Neutral;
		}

		List<int> suitableByeIndexes = new List<int>();		
		for (int i= 0; i<this.myConversationTree.endPhrases.Count; i++)
		{
			if(this.myConversationTree.endPhrases[i].type == tempType){			//porovnej náladu s tonalitou checkpoinu
				suitableByeIndexes.Add(i);
			}    
		}
		ConversationNodeReaction newReaction;
		if (suitableByeIndexes.Count == 0){
			newReaction = new ConversationNodeReaction("[INFO] Nenalezany žádne odmitaci hlasky pro "+this.myNPC.Archetype() + "pro naladu npc: " + tempType, this.myConversationTree);
		} else {
			// Random.Range with ints excludes the upper bound, so each matching phrase is equally
			// likely.
			newReaction = new ConversationNodeReaction(this.myConversationTree.endPhrases[suitableByeIndexes[ Random.Range(0, suitableByeIndexes.Count) ]].text, this.myConversationTree);
        }
		newReaction.conversationTree = this.myConversationTree;
		
		ConversationNodeOption.CreateEndOption(newReaction, "Ok");
        

		return newReaction;
	}

	/// <summary>
	/// Ve chvili, kdy se v kongverzacnim stromu nedostaneme zádnou volbou z prave ukazujici se reakci, zobrazime "konci/dal pozdeji"
	/// </summary>
	/// <returns>The available reaction.</returns>
	public ConversationNodeReaction NoAvailableReaction(ConversationNodeReaction lastReaction, ConversationNodeOption lastOption){
		ConversationNodeReaction noConversationReaction = new ConversationNodeReaction("You don't have enough topic, come later.", this.myConversationTree);
		ConversationNodeOption.CreateEndOption(noConversationReaction, "[Leave]");
		// Logs the NPC, its remaining patience and both node IDs so the missing branch can be
		// found in the tree.
		Dev.Error("[Konverzace] archetyp:"+this.myNPC.Archetype().ToString().ToUpper()+" zbylo "+this.myNPC.GetPatiencePoints()+" BT a poslední reakce byla "+lastReaction.nodeID+" a zvolená volba byla: "+lastOption.nodeID);
		return noConversationReaction;
	}

	public ConversationInfoCheckpoint GetInfoCheckpoint(string nodeID){
		// The root always resolves to rootCheckpoint. Any other ID not yet registered returns
		// null, and callers that read .reaction directly require it to be registered.
		if (nodeID == this.myConversationTree.firstNode.nodeID)		//v pripade, že se jedná o root, vrat rootChcekpoint, protože nebude vytvarena checkpoints
			return this.rootCheckpoint;
		if (this.checkpoints.ContainsKey(nodeID)) {					//jestliže existuje uko takový checkpoint vrať ho
			return this.checkpoints[nodeID];
		} else {
			return null;											//jinak vrať null
		}
	}

	public ConversationInfoCheckpoint AddInfoCheckpoint(ConversationNodeReaction react){
		// Idempotent: returns the existing entry, and never adds the root to the dictionary.
		if (!this.checkpoints.ContainsKey(react.nodeID)) {
			if(this.myConversationTree.firstNode.nodeID == react.nodeID){ //pokud se jedná o root, vrať rootCheckpoint
				return this.rootCheckpoint;
			} else {
				ConversationInfoCheckpoint cok = new ConversationInfoCheckpoint(react);
				this.checkpoints.Add(react.nodeID, cok);
				return cok;
			}
		} else {
			return this.checkpoints[react.nodeID];
		}
	}

	/// <summary>
	/// Nakyti a vyexportuje dalsi reakci, na ktere se odehrala spoluprace s ITalkableNPC
	/// </summary>
	/// <returns>The reaction from option.</returns>
	/// <param name="myOption">My option.</param>
	public ConversationNodeReaction GetReactionFromOption(ConversationNodeOption myOption){
		int jumpBackCounter = myOption.countReturn;		//kolik checkpointů se bude vynechávat
		// A current checkpoint is on top of the stack, so one extra pop is needed to get past it.
		// With stack [root, A, B], B current and countReturn 1, B and then A are popped and A is
		// returned.
		if (myOption.countReturn > 0 && currentReaction.isCheckpoint)	//pokud je početOdskoků ostatní nenulový a aktuální reakce je checkpoint, tak brane ukládanej checkpoint 
			jumpBackCounter += 1;

		ConversationNodeReaction nextReaction = null;
		if (jumpBackCounter == 0) { //počet odskoků je nulový //
			if (!myOption.isFinal) {	//pokud není volba finální
				// A null nextNodeID means the option carries its own reaction. Otherwise the
				// stored reaction of a registered checkpoint is used.
				if (myOption.nextNodeID == null) { //jestliže nekončíš a odkaz ukazuje ven
					nextReaction = myOption.GetReaction();
				} else { //v pripade, že nekončíš a odkazuje uvnitř
					nextReaction = this.GetInfoCheckpoint(myOption.nextNodeID).reaction; //relevantní je ukazovat na checkpointu, protože je zde uložen aktuální reaction
				}
			} else if (myOption.isFinal && myOption.nextNodeID != null) {//jestliže končíš a odkaz ukazuje uvnitř
				while (ConversationActive.stackCheckpoints.Peek().nodeID != myOption.nextNodeID) {
					//vyjmi ze zasobniku cely jediny cyklus, kde je jako finalni dana hodnota zakazana
					ConversationNodeReaction cokoliPop = ConversationActive.StackCheckpointsPop(); //vyjmi verbalni konverzaci ze zasobniku
					if (myOption.isFinal) {
						ConversationInfoCheckpoint infoReaction = this.GetInfoCheckpoint(cokoliPop.nodeID);
						infoReaction.NextFinishPass();
					}
					if (ConversationActive.stackCheckpoints.Count == 0){		//kontrola zda se nenasel uplny konec zasobniku checkpointu
						Debug.LogError("nenasel koren " + myOption.nextNodeID+" v zasobniku po kliknuti na "+myOption.nodeID);
						Dev.Error("[Konverzace] nenasel koren " + myOption.nextNodeID+" v zasobniku po kliknuti na "+myOption.nodeID);
						// A null return makes SelectOption fall back to NoAvailableReaction.
						return null;  //nenalezen následující toJump checkpoint -> u nalezení NPC to s nejvyšší pravděpodonosti nastat nemusí
					}
				}
				nextReaction = ConversationActive.stackCheckpoints.Peek();
				if (myOption.isFinal) {
					ConversationInfoCheckpoint infoReaction = this.GetInfoCheckpoint(nextReaction.nodeID);
					infoReaction.NextFinishPass();
				}
			}
		} else {													//jestliže jde jen o odskok a ne návrat jako takový
			for (int i = 0; i < jumpBackCounter; i++) {				//přidej ke counteru na takové hodnoty jaké jsou dané v myOption
				nextReaction = ConversationActive.StackCheckpointsPop();
			}
		}

		if (nextReaction != null) {								//chytání jaké varianty vzniknou, aby se daly zobrazit a řešit
			if (myOption.alternativeCode == null) {				//vyhledat text v základním stringovi
				nextReaction.showText = ConversationManager.GetText(nextReaction.nodeID, nextReaction.text);
			} else {											//vyhledat text v alternativním stringu
				// If the reaction has no text for this code, showText keeps its previous value.
				if (nextReaction.alternativeTexts.ContainsKey(myOption.alternativeCode)) { //pokud existuje daný kód, tak neber defaultní string
					nextReaction.showText = ConversationManager.GetTextAlt(nextReaction.nodeID, myOption.alternativeCode, nextReaction.alternativeTexts[myOption.alternativeCode]);
				}
			}

			//priprav k dalsi reakci checkpointy
			if (nextReaction.isCheckpoint) {
				ConversationInfoCheckpoint checkpoint = this.GetInfoCheckpoint(nextReaction.nodeID);
				if (checkpoint == null) { //pokud neexistuje checkpoint pro danou reakci v ploche checkpointu, tak ho tam ulož
					checkpoint = this.AddInfoCheckpoint(nextReaction);
				}
				ConversationActive.StackCheckpointsPush(nextReaction); //uložím jej k reakcím
			}
		}
		return nextReaction;
	}

	/// <summary>
	/// Nakyti a vyexportuje dostupne moznosti
	/// </summary>
	/// <returns>The options from reaction.</returns>
	/// <param name="mainReaction">My Reaction.</param>
	public List<ConversationNodeOption> GetOptionsFromReaction(ref ConversationNodeReaction myReaction, out List<ConversationReward> reactionRewards, out int reactionBT) {
		string temporaryTextFinal = myReaction.text;			//ulož si původní texty(default) k případné nutnosti resetu
		string temporaryNodeIDFinal = myReaction.nodeID;		//ulož si původní nodeID(default) k případné nutnosti resetu
		reactionRewards = myReaction.rewards;
		reactionBT = myReaction.patiencePoints;
		List<ConversationNodeOption> options = new List<ConversationNodeOption>();	//pole bylo nutné deklarovat zvlášt pokud převadím nextReaction do této funkce - button a reward
		if(!myReaction.isFinal) {
			if (myReaction.nextNodeID == null){							//jestliže nekončíš a odkaz ukazuje ven
				options = myReaction.GetAvailableOptions();
			} else {														//v pripade, že nekončíš a odkazuje uvnitř
				myReaction = this.GetInfoCheckpoint(myReaction.nextNodeID).reaction;						//relevantní je ukazovat na checkpointu, protože je zde uložen aktuální reaction
				myReaction.showText = ConversationManager.GetText(temporaryNodeIDFinal, temporaryTextFinal);		//aplikuje původní ovlivnění nastavení textu
					
				options = myReaction.GetAvailableOptions();
			}
		} else if(myReaction.isFinal && myReaction.nextNodeID != null) {//jestliže končíš a odkaz ukazuje uvnitř
			while (ConversationActive.stackCheckpoints.Peek().nodeID != myReaction.nextNodeID)
			{
				ConversationNodeReaction cokoliPop = ConversationActive.StackCheckpointsPop(); //vyjmi verbalni konverzaci ze zasobniku
				ConversationInfoCheckpoint infoReaction = this.GetInfoCheckpoint(cokoliPop.nodeID);
				infoReaction.NextFinishPass();
				if (ConversationActive.stackCheckpoints.Count == 0){		//kontrola zda se nenasel uplny konec zasobniku checkpointu
					Debug.LogError("nenasel koren " + myReaction.nextNodeID+" v zasobniku po ukazani reakce "+myReaction.nodeID);
					Dev.Error("[Konverzace] nenasel koren " + myReaction.nextNodeID+" v zasobniku po ukazani reakce "+myReaction.nodeID);
					return null;  //nenalezen následující toJump checkpoint -> u nalezení NPC to s nejvyšší pravděpodonosti nastat nemusí
				}
			}

				myReaction = ConversationActive.stackCheckpoints.Peek();
				ConversationInfoCheckpoint cokoliInfo = this.GetInfoCheckpoint(myReaction.nodeID);
				cokoliInfo.NextFinishPass();
				myReaction.showText = ConversationManager.GetText(temporaryNodeIDFinal, temporaryTextFinal);		//aplikuje původní ovlivnění nastavení textu
				options = myReaction.GetAvailableOptions();
			}
		return options;
	}

	public void CloseConversation(){					//voláno po konci konverzace, vysvobodí prostor checkpoitnů
		ConversationActive.stackCheckpoints.Clear();
	}
}
