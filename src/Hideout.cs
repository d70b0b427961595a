/*
 * Represents one player hideout: a registry of built interiors keyed by per-hideout code ids, a
 * stash, interactive objects and the chosen behaviour ids, plus the scene objects that mark it.
 * Entering and leaving through trigger colliders moves the global Character state into or out of
 * this hideout and registers or removes its interactos. Every build, removal, restart, receive or
 * load changes the registry first and then calls ActualizeLoadout and ActualizeBehaviourResult, so
 * derived totals always follow the dictionary. Serialize and Deserialize carry the state over the
 * network as bit fields in one fixed order, and Save and Load write it to disk with
 * BinaryFormatter. Load also reads an older file layout by looking ahead in the stream.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// As a MonoBehaviour it relies on scene-assigned fields: ActualizeBlockade dereferences both
/// blockade components, OnRestart clears hideoutBehaviours in place, and root interiors are
/// parented under PlaceForBuiltInteriors, so these must be set before any restart, receive or load.
/// </summary>
public class Hideout : MonoBehaviour
{
   public const int HIDEOUTLAYER = 11;

   #region Vsecko pro hru
   #region HIDEOUT - basic properities hideout. Every stuff in each.
   [Header("FOR GAME DESIGNERS")]
   public uint hideoutID;
   public string boolKnownKey; // key to known info for player

   public MeshRenderer GOBlockade_meshRenderer;
   public MeshCollider GOBlockade_mehCollider;

   /// <summary>
   /// Only Normal is tested in this class: entering sets it, and ActualizeBlockade shows the
   /// blockade for every other value.
   /// </summary>
   public enum Mode { Normal, NeutralDecorating, GUIChoosing, Relocating, Building }

   /// <summary>
   /// Both maps are passed by reference to HideoutBehaviour.GetBehaviourResult, which fills them
   /// per parameter type from the current behaviour list and built interiors.
   /// </summary>
   public Dictionary<BaseParameter.Type, float> behaviour_Boost = new Dictionary<BaseParameter.Type, float>();
   public Dictionary<BaseParameter.Type, float> behaviour_Regeneration = new Dictionary<BaseParameter.Type, float>();
   public object threadLock = new object();

   /// <summary>
   /// Read from the global configuration on each access. actualSpace counts entries in
   /// builtInteriors, so each built interior takes one slot whatever its size.
   /// </summary>
   public int maxSpace { get { return GameConfiguration.goldenConfig.hideout.maxSpace; } }
   public int actualSpace { get { return builtInteriors.Count; } }

   /// <summary>
   /// Keys are code ids local to this hideout. A parent link of 0 means the root, which is why Load
   /// numbers interiors from 1.
   /// </summary>
   public Dictionary<uint, HideoutInterior> builtInteriors = new Dictionary<uint, HideoutInterior>();
   public List<BaseInteracto> interactos = new List<BaseInteracto>();

   /// <summary>
   /// On the server InternalRemoveItem appends each freed code id here; OnRestart empties it.
   /// </summary>
   public List<uint> nextCodeIds = new List<uint>(); // for recycling in menu
   #endregion
   #region HIDEOUT == Behaviour (basic values)
   [Header("OTHER")]
   public List<uint> hideoutBehaviours; // Filled in the Inspector
   public HideoutStash stash;


   /// <summary>
   /// Filled by reference in ActualizeBehaviourResult together with the boost and regeneration
   /// maps.
   /// </summary>
   public float behaviour_Stash;

   public int optimalBehaviourCount; // player behaviour skills

   public void ActualizeBehaviourResult()
   {
      // The optimal count is computed first because GetBehaviourResult takes it as an input, next
      // to the behaviour ids and a fresh list of interiors.
      optimalBehaviourCount = HideoutBehaviour.ActualizeOptimalBehaviorCount(this);
      HideoutBehaviour.GetBehaviourResult(optimalBehaviourCount, hideoutBehaviours, GetHideoutInteriorsList(), ref behaviour_Boost, ref behaviour_Regeneration, ref behaviour_Stash);
   }
   #endregion
   #region HIDEOUT - Loadout
   /// <summary>
   /// Holds the sum of every built interior's actualLoadout, rebuilt from zero by ActualizeLoadout.
   /// </summary>
   private int _actualLoadout;

   public int actualLoadout { get { return _actualLoadout; } set { _actualLoadout = value; } }

   public Transform PlaceForBuiltInteriors;

   public List<HideoutInterior> GetHideoutInteriorsList()
   {
      // Builds a new list on each call, so a caller can change it without touching builtInteriors;
      // the order follows dictionary enumeration.
      List<HideoutInterior> list = new List<HideoutInterior>();
      foreach (KeyValuePair<uint, HideoutInterior> item in builtInteriors)
      {
         list.Add(item.Value);
      }
      return list;
   }

   /// <summary>
   /// Actualize Loadout Value
   /// </summary>
   public void ActualizeLoadout()
   {
      // Reset before summing so repeated calls don't accumulate. With no interiors the total is 0,
      // and two interiors with loadouts 3 and 5 give 8.
      actualLoadout = 0;
      foreach (KeyValuePair<uint, HideoutInterior> item in builtInteriors)
      {
         actualLoadout += item.Value.actualLoadout;
      }
      // The behaviour-tree HUD is refreshed only when the local character is inside a hideout with
      // this same ID.
      if (Character.myHideout != null && Character.myHideout.hideoutID == this.hideoutID)
      {
         HUDMainManager.Instance.HO_BehaviourTree.Actualize();
      }
   }
   #endregion
   #endregion


   #region FireplaceCollider
   public FireplaceCollider AddFireplaceHOCollider(FirePlace fireHO)
   {
      string hoadas = fireHO.GetUniqueNameForCanvas() + " fireCollider";

      FireplaceCollider mehFirePlace = null;

      return mehFirePlace;
   }

   public void DeleteFireplaceHOCollider(FirePlace restHO)
   {

   }
   #endregion

   #region Gameplay


   #region HomeState
   public Vector3 OriginalPositionItem;
   public Quaternion OriginalRotationItem;
   [HideInInspector]
   public int lastGUICategory;

   /// <summary>
   /// Volajte pri vchode do hide-outu zvonky (zvonky jsou detekcni collidery)
   /// </summary>
   /// <param name="other"></param>
   public void MyOnTriggerEnter(Collider other)
   {
      // The PlayerController check ignores other colliders. The place check turns repeated entries
      // from several trigger colliders into no-ops until an exit resets Character.place.
      if (other.GetComponent<PlayerController>() != null && Character.place != Character.Place.Hideout)
      {
         // Global state is set before the notifications and HUD calls below, so they already see
         // this hideout as current.
         Character.place = Character.Place.Hideout;
         Character.myHideout = this;
         Character.hideoutMode = Mode.Normal;

         // BigNotificationManager
         BigNotificationManager.EnterToHideout(this);

         // Registered with the same flag that MyOnTriggerExit and OnRestart use when they remove
         // these interactos.
         InteractoGlobalManager.AddHideoutInteractos(interactos, true);

         HelpManager.SetPosition(GUIManager.GUISheet.helpPosition);
         HUDMainManager.Instance.HO_BehaviourTree.SetHideout(this);

         // Each entry starts the GUI on its first category.
         lastGUICategory = 0;
         HUD_HideoutBehaviourTree.ActualizeOpacity();
      }
   }

   /// <summary>
   /// Volajte pri odchodu z hide-outu (zvonky jsou detekcni collidery)
   /// </summary>
   /// <param name="other"></param>
   public void MyOnTriggerExit(Collider other)
   {
      // Only the player's collider causes an exit; any other collider leaving the trigger is
      // ignored.
      if (other.GetComponent<PlayerController>() != null)
      {
         MyOnTriggerExit();
      }
   }

   /// <summary>
   /// To enforce exit player from Hideout
   /// </summary>
   public void MyOnTriggerExit()
   {
      // Guarded by Character.myHideout, so calling this twice, or forcing an exit while not
      // inside, does nothing the second time.
      if (Character.myHideout != null)
      {
         // The decorating GUI is closed before the hideout state is cleared.
         if (GUIManager.isGUIDecorateActive)
         {
            GUIManager.GUIDecorate.PermanentCloseGUI();
         }


         // hideoutMode is left as it is here; the next entry sets it back to Normal.
         Character.place = Character.Place.Null;
         InteractoGlobalManager.RemoveHideoutInteractos(interactos, true);
         Character.myHideout = null;
         HUDMainManager.Instance.HO_BehaviourTree.SetHideout(null);
         lastGUICategory = 0;
      }
   }
   #endregion


   #region Utils
   /// <summary>
   /// Used for Restart game and Load
   /// </summary>
   public void OnRestart()
   {

      // A new stash replaces the old one. hideoutBehaviours is cleared in place, so the list must
      // already exist.
      stash = new HideoutStash(this);
      hideoutBehaviours.Clear();

      // Every model is destroyed at once while the dictionary is only read, and the dictionary is
      // cleared after the loop, so no built interior stays in the scene.
      foreach (uint key in builtInteriors.Keys)
      {
         if (builtInteriors[key].ActualModel != null && builtInteriors[key].ActualModel.gameObject != null)
         {
            DestroyImmediate(builtInteriors[key].ActualModel.gameObject);
         }
      }
      nextCodeIds.Clear();
      builtInteriors.Clear();
      // With the dictionary empty this sets the loadout to 0 and refreshes the HUD if the player
      // is inside.
      ActualizeLoadout();


      if (interactos == null)
      {
         interactos = new List<BaseInteracto>();
      }
      else
      {
         // Interactos are in the global manager only while the player is inside, which is when
         // MyOnTriggerEnter added them, so they are removed from it before the list is cleared.
         if (Character.myHideout != null && Character.place == Character.Place.Hideout)
         {
            InteractoGlobalManager.RemoveHideoutInteractos(interactos, true);
         }
         interactos.Clear();
      }
      optimalBehaviourCount = 0;
      // Recomputed with no behaviours and no interiors, so the boost, regeneration and stash
      // values match an empty hideout.
      ActualizeBehaviourResult();

      ActualizeBlockade();
      stash.ActualizeCapacityWeight();
   }

   public void ActualizeBlockade()
   {
      // The blockade renderer and collider are on in every mode except Normal; for example, in
      // Relocating the blockade is visible and solid. The mode read is the global
      // Character.hideoutMode.
      var isActive = Character.hideoutMode == Hideout.Mode.Normal;
      GOBlockade_meshRenderer.enabled = !isActive;
      GOBlockade_mehCollider.enabled = !isActive;
   }

   #region INTERACTIONS
   #region ChooseItemToRemove
   public void ChooseItemToRemove(HideoutInteriorModel m)
   {
      // Acts only while the raycast manager has a target and a model was given, and then sends a
      // removal request by code id instead of changing the dictionary here.
      if (KeyManager.Instance.RaycastManag.target != null && m != null)
      {
         NetSyncManagerHideout.Instance.Action_WantRemoveItem(m.codeId);
      }
   }
   #endregion

   #region ChooseItemToRelocate
   public void ChooseItemToRelocate(HideoutInteriorModel m)
   {
      // Like removal, relocation is requested through NetSyncManagerHideout by code id and needs a
      // current raycast target.
      if (KeyManager.Instance.RaycastManag.target != null && m != null)
      {
         NetSyncManagerHideout.Instance.Action_WantStartRelocating(m.codeId);
      }
   }
   #endregion

   #region ChooseItemToInspect
   public void ChooseItemToInspect(HideoutInteriorModel m)
   {
      // Unlike removal and relocation, inspecting only opens the local upgrade GUI for the model's
      // interior and code id.
      if (KeyManager.Instance.RaycastManag.target != null && m != null)
      {
         GUIManager.CreateGUIUpgradeInterior(m.myInterior, m.codeId, this);
      }
   }
   #endregion
   #endregion

   
   #region Hideout
   
   #region BuildItemToHideout
   /// <summary>
   /// INTERIOR
   /// </summary>
   /// <param name="interior">Construct Item</param>
   /// <param name="dataHolder">Build data</param>
   public void BuildItemToHideout(HideoutInterior interior, DataBuildItemHolder dataHolder)
   {
      Transform newParent;
      // A parent code of 0 puts the model under PlaceForBuiltInteriors. Any other code must
      // already be in builtInteriors, or the dictionary indexer throws KeyNotFoundException.
      if (dataHolder.codeInteriorParent == 0)
      {
         newParent = PlaceForBuiltInteriors;
      }
      else
      {
         newParent = builtInteriors[dataHolder.codeInteriorParent].GetModel().transform;
      }

      HideoutInteriorModel interiorModel = interior.GetModel();

      // The model is placed, parented and stamped with its code id and hideout before the interior
      // is registered.
      interiorModel.StopMoveNow(dataHolder.position, newParent, dataHolder.rotationY, NetSyncManagerHideout.ActionBuildType.BuildingBuild); // it has to be built!
      interiorModel.codeId = dataHolder.myCodeinterior;
      interiorModel.actHideout = this;

      // Dictionary.Add throws if the code id is already built, so the build data must carry an
      // unused code id.
      builtInteriors.Add(dataHolder.myCodeinterior, interior); // client side
      interior.BuildToHideout(this); // nastaveno interior.OnBuild(hideout) a nastaven model, a pricist BEHAVIOUR!!!
      // Use-type registration takes useTypeID from the build data: a restplace gets its restID and
      // is announced to the rest manager, and a fireplace is added to the fireplace registry under
      // its ID.
      switch (dataHolder.myUseType)
      {
         case HideoutInteriorModel.UseType.Restplace:
            interiorModel.myRestSetter.restID = dataHolder.useTypeID;
            NetSyncManagerRest.Instance.Hideout_BuildRestplaceHO(interiorModel.myRestSetter, this);
            break;
         case HideoutInteriorModel.UseType.Fireplace:
            interiorModel.myFire.firePlaceID = dataHolder.useTypeID;
            NetSyncManagerFireplace.Instance.allFirePlaces.Add(interiorModel.myFire.firePlaceID, interiorModel.myFire);
            break;
      }
      // Recomputed only after the dictionary and BuildToHideout are updated, so the new interior
      // is counted in both totals.
      ActualizeLoadout();
      ActualizeBehaviourResult();
   }
   #endregion

   #region Get interior by id
   public bool GetInteriorModel(uint codeId, out HideoutInteriorModel interiorModel)
   {
      HideoutInterior interior;
      // Returns false with a null model when the code id is not built; on success the model comes
      // from the interior's GetModel.
      if (builtInteriors.TryGetValue(codeId, out interior))
      {
         interiorModel = interior.GetModel();
         return true;
      }
      interiorModel = null;
      return false;
   }
   #endregion

   #region REMOVE INTERIOR STUFF
   /// <summary>
   /// RB from Interior
   /// </summary>
   /// <param name="interiorModel"></param>
   public bool RemoveItem(HideoutInteriorModel interiorModel, bool isLocalPlayer, bool mainThread)
   {
      // On the main thread the removal runs at once. Otherwise a delegate is enqueued under a lock
      // on the shared queue and runs when that queue is processed. Either way the method returns
      // true, so the result doesn't say whether the item existed.
      if (mainThread)
      {
         InternalRemoveItem(interiorModel, isLocalPlayer);
      }
      else
      {
         lock (SteamP2PManager.activeManager.SyncOperationsQueue)
         {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
               {
                  InternalRemoveItem(interiorModel, isLocalPlayer);
               });
         }
      }
      return true;
   }

   /// <summary>
   /// Internal remove item
   /// </summary>
   /// <param name="interiorModel"></param>
   /// <param name="isLocalPlayer"></param>
   private void InternalRemoveItem(HideoutInteriorModel interiorModel, bool isLocalPlayer)
   {
      // Remove returns false when the code id was already removed or never built, so a duplicate
      // request ends here with no side effects.
      if (!builtInteriors.Remove(interiorModel.codeId))
      {
         return;
      }
      // Only the server recycles freed code ids.
      if (SteamP2PManager.isServer)
      {
         nextCodeIds.Add(interiorModel.codeId);
      }
      // DestroyFromHideout runs before the item goes back to the local inventory. Only the local
      // player's call adds it there.
      HideoutInterior it = interiorModel.myInterior;
      switch (interiorModel.myUseType)
      {
         case HideoutInteriorModel.UseType.Nothing: break;
         case HideoutInteriorModel.UseType.Restplace:
            NetSyncManagerRest.Instance.Hideout_RemoveRestplaceHO(interiorModel.myRestSetter);
            break;
         case HideoutInteriorModel.UseType.Fireplace:
            break;
      }
      it.DestroyFromHideout(this);

      // Add item to client Inventory
      if (isLocalPlayer)
      {
         Character.AddItemToInventory(it);
      }

      // navazujici interiory, mely by se nejak svezt:
      foreach (HideoutInteriorModel child in it.GetModel().children)
      {
         if (child == it.GetModel().transform)
            continue; // pokud je to ta shora
         // Children of the removed model move to its parent and drop by their own local height, so
         // they keep their horizontal place and sit at the removed item's base level.
         if (child.isMoving)
         {
            // A child that is being moved keeps its current transform; only its stored return
            // point and parent are rewritten into the grandparent's space. With the removed model
            // at world (2,1,3), unrotated and unscaled, and oldLocalPosition (0.5,0.4,0), the
            // point becomes (2.5,1.4,3), then (2.5,1.0,3), then that point in grandparent-local
            // coordinates.
            Vector3 newChildPoint1 = it.GetModel().transform.TransformPoint(child.oldLocalPosition);
            Vector3 newChildPoint2 = new Vector3(newChildPoint1.x, newChildPoint1.y - child.oldLocalPosition.y, newChildPoint1.z);
            Vector3 newChildPoint3 = it.GetModel().transform.parent.InverseTransformPoint(newChildPoint2);
            child.oldLocalPosition = newChildPoint3; // = oldLocalPosition = pozice uz relativne od toho rodice!
            child.oldParent = it.GetModel().transform.parent;
         }
         else
         {
            // For a resting child at world y 1.5 with local y 0.5, the new world y is 1.0. World
            // position is assigned after SetParent so the drop is kept under the new parent.
            Vector3 newChildPoint = new Vector3(child.transform.position.x, child.transform.position.y - child.transform.localPosition.y, child.transform.position.z);
            child.transform.SetParent(it.GetModel().transform.parent);
            child.transform.position = newChildPoint;
         }
      }
      // odmazat navazneho rodice
      if (it.GetModel().transform.parent.GetComponent<HideoutInteriorModel>() != null)
      {
         it.GetModel().transform.parent.GetComponent<HideoutInteriorModel>().children.Remove(it.GetModel());
      }

      // Destroyed only after its children were moved out, since destroying a GameObject also
      // destroys its child objects.
      DestroyImmediate(it.GetModel().gameObject);
      ActualizeLoadout();
      ActualizeBehaviourResult();
   }
   #endregion
   #endregion


   #endregion
   #endregion
   #region Serialize Deserialize
   public bool HasFreeBehaviours()
   {
      // True when the skill-based optimum exceeds the behaviours in use; for example, an optimum
      // of 3 with 2 chosen gives true.
      return optimalBehaviourCount > hideoutBehaviours.Count;
   }

   public void Serialize(BitWriter bw, bool isMainThread)
   {

      // stash
      bw.WriteBits(10, (uint)stash.content.Count);
      // The stash count is written in 10 bits, so it holds at most 1023 entries; Deserialize reads
      // the same width.
      for (uint i = 0; i < stash.content.Count; i++)
      {
         BaseItem.SerializeItem(stash.content[(int)i], ref bw, isMainThread);
      }

      // builtInteriors
      bw.WriteBits(NetSyncManagerHideout.BITCOUNT_FORINTERIOR_COUNT, (uint)builtInteriors.Count);
      // Each interior writes its code id, database id, position, Y rotation, parent code id and
      // stage in this order. Deserialize reads the same order, so a change to one must be made in
      // both.
      foreach (KeyValuePair<uint, HideoutInterior> bi in builtInteriors)
      {
         bw.WriteBits(NetSyncManagerHideout.BITCOUNT_FORCODEINTERIOR, bi.Key);
         bw.WriteBits(BaseItem.BITCOUNT_FORID, bi.Value.id);
         bw.WriteHideoutBasedPosition(ref bi.Value.GetModel().myFinalPosition);
         bw.WriteHideoutRotationY(bi.Value.GetModel().myFinalRotationY);
         bw.WriteBits(NetSyncManagerHideout.BITCOUNT_FORCODEINTERIOR, bi.Value.GetModel().myFinalParentCodeID);
         bw.WriteBits(HideoutInterior.BITCOUNT_FORSTAGE, (uint)bi.Value.actualStage); // je nezbytne, protoze po zbourani vlastnost Stages vraci 0 pro nasledujici WallI
      }

      // interactos
      bw.WriteBits(NetSyncManagerHideout.BITCOUNT_FORINTERACTIVE_COUNT, (uint)interactos.Count);
      for (int i = 0; i < interactos.Count; i++)
      {
         // The category is always written, but only RestplaceNormal adds a payload; Deserialize
         // mirrors this, so other categories carry only their type.
         bw.WriteBits(NetSyncManagerHideout.BITCOUNT_FORINTERACTIVE_TYPE, (int)interactos[i].GetCategorynteracto());
         switch (interactos[i].GetCategorynteracto())
         {
            case BaseInteracto.CategoryInteracto.RestplaceNormal:
               ((RestplaceNormal)interactos[i]).Serialize(ref bw, isMainThread);
               break;
         }
      }

      // behaviours
      bw.WriteBits(NetSyncManagerHideout.BITCOUNT_FORBEHAVIOUR_COUNT, (uint)hideoutBehaviours.Count);
      for (int i = 0; i < hideoutBehaviours.Count; i++)
      {
         // Behaviour ids are packed through EncodeBehaviorId into a narrower field and restored
         // with DecodeBehaviorId on receive.
         bw.WriteBits(NetSyncManagerHideout.BITCOUNT_FORBEHAVIOUR_TYPE, NetSyncManagerHideout.Instance.EncodeBehaviorId(hideoutBehaviours[i]));
      }
   }

   public void Deserialize(BitReader br)
   {
      // stash
      stash = new HideoutStash(this);
      // The stash is rebuilt from scratch. Items are appended to content directly, and weight and
      // category counts are updated by hand.
      int iStash = (int)br.ReadBits(10);
      for (uint i = 0; i < iStash; i++)
      {
         BaseItem bi = BaseItem.DeserializeItem(ref br);
         stash.content.Add(bi); // to tu je zbytecne volat pokazdee AddItem(), protoze behem inicializovani se to stejne nastavi do GUIStashu
         // Adds stock count times unit weight; for example, 3 items weighing 0.5 add 1.5.
         stash.actualWeight += bi.actualStockCount * bi.weight;
         // The item's type is looked up in InventoryTypeOrder, and that category's item counter is
         // incremented.
         stash.countItemsInCategories[Character.Instance.InventoryTypeOrder[Character.Instance.InventoryTypeOrder.IndexOf(bi.type)]]++;
      }

      // builtInteriors
      interactos = new List<BaseInteracto>();
      builtInteriors = new Dictionary<uint, HideoutInterior>();
      int iBuiltInteriors = (int)br.ReadBits(NetSyncManagerHideout.BITCOUNT_FORINTERIOR_COUNT);

      for (int i = 0; i < iBuiltInteriors; i++)
      {
         uint codeId = br.ReadBits(NetSyncManagerHideout.BITCOUNT_FORCODEINTERIOR);

         uint id = br.ReadBits(BaseItem.BITCOUNT_FORID);
         Vector3 position = Vector3.zero;
         br.ReadHideoutBasedPosition(ref position);
         float rotationYY = br.ReadHideoutRotationY();
         int parentCodeId = br.ReadInt(NetSyncManagerHideout.BITCOUNT_FORCODEINTERIOR); // 10BITS pokryva 1024 hodnoty, je to 0, pokud je to interior nejkrajnejsi v rodinnem strome
         int actualStage = (int)br.ReadBits(HideoutInterior.BITCOUNT_FORSTAGE);


         // Each interior is a fresh item from ItemDatabase with count 1, and its stage is set
         // before the model is fetched and configured.
         HideoutInterior bi = (HideoutInterior)ItemDatabase.GetItem(id, 1);
         bi.actualStage = actualStage;
         HideoutInteriorModel bModel = bi.GetModel();
         bModel.enabled = false; // kvuli tomu, aby se nevolalo OnEnable, ktery by se jinak volal pri rodicovske deserializaci
         bModel.actHideout = this;
         bModel.codeId = codeId;
         bModel.myFinalParentCodeID = parentCodeId; // aktualizovano pozdeji

         // Registered before any parenting so that the second pass can find parents that arrive
         // later in the stream.
         builtInteriors.Add(codeId, bi);
         bModel.myFinalPosition = position;
         bModel.transform.localPosition = bModel.myFinalPosition; // aktualizovano pozdeji
         bModel.myFinalRotationY = rotationYY; // aktualizovano pozdeji
         bModel.RotationY = bModel.myFinalRotationY; // aktualizovano pozdeji
         bi.BuildToHideout(this);
      }

      // Parenting runs only after all interiors are read, so a parent may follow its child in the
      // stream. Code 0 means the root, -1 leaves the transform as it is, and a code that isn't
      // built is reset to 0 under the root.
      foreach (KeyValuePair<uint, HideoutInterior> bi in builtInteriors)
      {
         HideoutInteriorModel bModel = bi.Value.GetModel();
         if (bModel == null)
         {
            continue;
         }
         switch (bModel.myFinalParentCodeID)
         {
            case -1:
               break; // v zapeti je ten rodic
            case 0:
               bModel.transform.SetParent(PlaceForBuiltInteriors);
               break;
            default:
               if (builtInteriors.ContainsKey((uint)bModel.myFinalParentCodeID))
               {
                  bi.Value.GetModel().transform.SetParent(builtInteriors[(uint)bi.Value.GetModel().myFinalParentCodeID].GetModel().transform);
               }
               else
               {
                  bi.Value.GetModel().myFinalParentCodeID = 0;
                  bi.Value.GetModel().transform.SetParent(PlaceForBuiltInteriors);
               }
               break;
         }
         // Transform.SetParent keeps world position by default, so the stored local position is
         // assigned again after parenting.
         bModel.transform.localPosition = bModel.myFinalPosition; // return to the original place relation
      }

      // nacteni Interactos
      interactos = new List<BaseInteracto>();
      int iInteractos = (int)br.ReadBits(NetSyncManagerHideout.BITCOUNT_FORINTERACTIVE_COUNT);
      // One scratch instance is reused. Each RestplaceNormal payload is read through it so the
      // behaviour fields that follow start at the right bit. These entries are not added to
      // interactos here.
      RestplaceNormal restplaceNormal = new RestplaceNormal(); // abych mohl volat a nepotreboval instanci
      for (int i = 0; i < iInteractos; i++)
      {
         BaseInteracto.CategoryInteracto m_Type = (BaseInteracto.CategoryInteracto)br.ReadInt(NetSyncManagerHideout.BITCOUNT_FORINTERACTIVE_TYPE);
         switch (m_Type)
         {
            case BaseInteracto.CategoryInteracto.RestplaceNormal:
               // tosave nepotrenuju na client strane
               restplaceNormal.Deserialize(ref br);
               break;
         }
      }

      // behaviours
      hideoutBehaviours = new List<uint>();
      int bhCount = (int)br.ReadBits(NetSyncManagerHideout.BITCOUNT_FORBEHAVIOUR_COUNT);
      for (int i = 0; i < bhCount; i++)
      {
         // Behaviours keep their sent order after decoding.
         hideoutBehaviours.Add(NetSyncManagerHideout.Instance.DecodeBehaviorId(br.ReadBits(NetSyncManagerHideout.BITCOUNT_FORBEHAVIOUR_TYPE)));
      }

      // Derived totals and the blockade are recomputed once the whole stream is applied.
      ActualizeLoadout();
      ActualizeBehaviourResult();
      ActualizeBlockade();
   }
   #endregion

   #region SaveLoad
   /// <summary>
   /// Saves whose version number is at or below this value are read with the older layout.
   /// </summary>
   const float LastVersionHasNotInteractive = 0.13f;

   /// <summary>
   /// Writes a hideout-exists flag, then section flags each set to true before the stash,
   /// interiors, interactos and behaviours, and six closing false flags. The newer Load branch
   /// reads exactly this sequence.
   /// </summary>
   internal void Save(BinaryFormatter bf, FileStream stream)
   {
      // bool hideout in bf
      bf.Serialize(stream, true);

      // basic parameters
      bf.Serialize(stream, true);

      // stash
      bf.Serialize(stream, stash.content.Count);
      for (int i = 0; i < stash.content.Count; i++)
      {
         BaseItem.SaveItem(stash.content[i], bf, stream, false);
      }

      bf.Serialize(stream, true);

      // builtInteriors
      bf.Serialize(stream, builtInteriors.Count);
      foreach (KeyValuePair<uint, HideoutInterior> bi in builtInteriors)
      {
         HideoutInteriorModel model = bi.Value.GetModel();

         bf.Serialize(stream, bi.Key); // codeId
         bf.Serialize(stream, bi.Value.id); // id in database
         BinaryFormatterExtension.SerializeVector(bf, stream, model.myFinalPosition);
         bf.Serialize(stream, model.myFinalRotationY);
         bf.Serialize(stream, model.myFinalParentCodeID);
         // After the parent link each interior writes true plus its stage, then three false flags.
         // Load reads these as hasActualStage, the stage, and three further flags.
         bf.Serialize(stream, true); // true = nasleduje actualStage
         bf.Serialize(stream, bi.Value.actualStage); // je nezbytne, protoze po zbourani vlastnost Stages vraci 0 pro nasledujici WallI
         bf.Serialize(stream, false);
         bf.Serialize(stream, false);
         bf.Serialize(stream, false);
      }

      // This section flag is written even with no interactos; Load then reads a count of 0.
      bf.Serialize(stream, true); // interactos

      // interactos
      bf.Serialize(stream, interactos.Count);
      for (int i = 0; i < interactos.Count; i++)
      {
         // The category enum is stored per entry, and only RestplaceNormal writes data through
         // SaveToHO, which LoadToHO reads back.
         bf.Serialize(stream, interactos[i].GetCategorynteracto());
         switch (interactos[i].GetCategorynteracto())
         {
            case BaseInteracto.CategoryInteracto.RestplaceNormal:
               ((RestplaceNormal)interactos[i]).SaveToHO(bf, stream);
               break;
         }
      }

      bf.Serialize(stream, true); // behaviours

      // behaviours
      bf.Serialize(stream, hideoutBehaviours.Count);
      for (int i = 0; i < hideoutBehaviours.Count; i++)
      {
         // Stored as raw ids, unlike Serialize, which encodes them.
         bf.Serialize(stream, hideoutBehaviours[i]);
      }


      bf.Serialize(stream, false); // as many flags as Load reads
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
   }



   /// <summary>
   /// In the older layout these hold values already read from the stream; when
   /// serialize_DantWantReadFromBF is true the next reads take them instead of reading the stream
   /// again.
   /// </summary>
   public object serializeOBJ1;
   public object serializeOBJ2;
   public bool serialize_DantWantReadFromBF = false;
   


   /// <summary>
   /// Reads what Save writes. versionSave chooses between the older and newer layout, and a false
   /// first flag returns without changing any state.
   /// </summary>
   public void Load(BinaryFormatter bf, FileStream stream, float versionSave)
   {
      bool hideoutExist = (bool)bf.Deserialize(stream);
      if (!hideoutExist) return;

      bool sR1 = (bool)bf.Deserialize(stream); // basic parameters
      // If the stash section is absent the existing stash stays, and the closing recomputation
      // uses it.
      if (sR1)
      {
         // stash
         stash = new HideoutStash(this);
         int iStash = (int)bf.Deserialize(stream);
         for (uint i = 0; i < iStash; i++)
         {
            BaseItem bi = BaseItem.LoadItem(bf, stream, versionSave, false);
            // Weight is accumulated here explicitly; AddItem is called with true.
            stash.actualWeight += bi.actualStockCount * bi.weight;
            stash.AddItem(bi, true);
         }
      }

      // Older layout: each interior stores its use type and inline restplace or fireplace data,
      // and parenting happens while the entries are read.
      if (versionSave <= LastVersionHasNotInteractive)
      {
         bool sR3 = (bool)bf.Deserialize(stream);
         if (sR3) // builtInteriors
         {
            interactos = new List<BaseInteracto>();
            builtInteriors = new Dictionary<uint, HideoutInterior>();

            serialize_DantWantReadFromBF = false;
            int iBuiltInteriors = (int)bf.Deserialize(stream);
            // Code ids are renumbered from 1 in the order they are first seen, as an item or as a
            // parent. Saved 7 (root) then 12 (child of 7) become 1 and 2 with parent 1. If 12
            // comes first, 12 becomes 1, its parent 7 is reserved as 2, and the later entry 7
            // reuses 2.
            uint iBi = 1;
            Dictionary<uint, uint> uintFindInd = new Dictionary<uint, uint>();
            RestplaceNormal lastSortedResplace = null;
            RestplaceNormal newSortedResplace = null;

            // inicializace puvodni postele

            SortedList<uint, RestplaceNormal> restplacesSERIALIZED = new SortedList<uint, RestplaceNormal>();
            for (int i = 0; i < iBuiltInteriors; i++)
            {
               uint codeId;
               uint id;
               // True when the previous restplace's look-ahead already took this interior's code
               // id and database id from the stream.
               if (serialize_DantWantReadFromBF)
               {
                  codeId = (uint)serializeOBJ1;
                  id = (uint)serializeOBJ2;
               }
               else
               {
                  codeId = (uint)bf.Deserialize(stream);
                  id = (uint)bf.Deserialize(stream);
               }
               Vector3 position = BinaryFormatterExtension.DeserializeVector(bf, stream);
               float rotationYY = (float)bf.Deserialize(stream);
               int parentCodeId = (int)bf.Deserialize(stream);
               HideoutInteriorModel.UseType useType = (HideoutInteriorModel.UseType)bf.Deserialize(stream);

               HideoutInterior bi = (HideoutInterior)ItemDatabase.GetItem(id, 1);
               bi.actualStage = 0; // defaultne by to melo byt predani retezem myModel
               HideoutInteriorModel bModel = bi.GetModel();
               bi.GetModel().actHideout = this;
               bModel.enabled = false;

               uint actCodeId;
               if (!uintFindInd.TryGetValue(codeId, out actCodeId))
               {
                  actCodeId = iBi;
                  uintFindInd.Add(codeId, iBi);
                  iBi++;
               }
               bModel.codeId = actCodeId;

               uint actParentCodeId;
               // A parent link of 0 stays the root. A parent named before its own entry gets a
               // reserved number that its entry reuses later.
               if (parentCodeId != 0)
               {
                  if (!uintFindInd.TryGetValue((uint)parentCodeId, out actParentCodeId))
                  {
                     actParentCodeId = iBi;
                     uintFindInd.Add((uint)parentCodeId, iBi);
                     iBi++;
                  }
               }
               else
               {
                  actParentCodeId = 0;
               }
               bModel.myFinalParentCodeID = (int)actParentCodeId;

               builtInteriors.Add(bModel.codeId, bi);
               // The original parentCodeId picks the case. In the default case the interior is
               // attached only if its parent is already in builtInteriors.
               switch (parentCodeId)
               {
                  case -1:
                     break; // v zapeti je ten rodic
                  case 0:
                     bModel.transform.SetParent(PlaceForBuiltInteriors);
                     break;
                  default:
                     HideoutInteriorModel temp;
                     if (GetInteriorModel(actParentCodeId, out temp))
                     {
                        bModel.transform.SetParent(temp.transform);
                     }
                     break;
               }
               bModel.myFinalPosition = position;
               bModel.transform.localPosition = bModel.myFinalPosition;
               bModel.myFinalRotationY = rotationYY;
               bModel.RotationY = bModel.myFinalRotationY;
               bi.BuildToHideout(this);

               // Cleared after the pending values were used for this interior; a restplace below
               // may set it again.
               serialize_DantWantReadFromBF = false;

               switch (useType)
               {
                  case HideoutInteriorModel.UseType.Restplace:
                     RestplaceNormal newRest = (RestplaceNormal)bModel.myRestSetter.GetInteracto();
                     // After restplaceExists two objects are read ahead and their types decide
                     // their meaning. A bool then int, or a uint first, means not ready, and a
                     // uint first is taken as the next interior's code id and database id.
                     // Otherwise the first value is isReadyToUseHO, and one more object is read so
                     // two pending values remain.
                     bool restplaceExists = (bool)bf.Deserialize(stream);
                     // jestlize v bf.Deserialize je bool "restplaceExists = false", tak se jen udela po difoltu vyplacek bez toho, aby se ceklo o bf.Deserialize true/false, BOTH WAYS!!!!!
                     serializeOBJ1 = bf.Deserialize(stream);
                     serializeOBJ2 = bf.Deserialize(stream); // nutno predat na dalsi cestu!!!!!

                     serialize_DantWantReadFromBF = true;
                     bool isReadyToUseHO;
                     if (serializeOBJ1.GetType() == typeof(bool) && serializeOBJ2.GetType() == typeof(int))
                     {
                        isReadyToUseHO = false;
                     }
                     else if (serializeOBJ1.GetType() == typeof(uint))
                     {
                        isReadyToUseHO = false;
                     }
                     else
                     {
                        isReadyToUseHO = (bool)serializeOBJ1;
                        serializeOBJ1 = serializeOBJ2;
                        serializeOBJ2 = bf.Deserialize(stream);
                     }

                     if (restplaceExists)
                     {
                        // newRest.Load receives the flag and the pending values. If the flag is
                        // still true afterwards, it becomes the opposite of isReadyToUseHO.
                        newRest.Load(bf, stream, serialize_DantWantReadFromBF, isReadyToUseHO, serializeOBJ1, serializeOBJ2);

                        restplacesSERIALIZED.Add(newRest.restID, newRest);

                        if (serialize_DantWantReadFromBF)
                        {
                           serialize_DantWantReadFromBF = !isReadyToUseHO;
                        }
                     }
                     // The restplace is set up, made available and registered with the rest
                     // manager even when restplaceExists was false.
                     bModel.myRestSetter.restID = newRest.restID;
                     newRest.HO_OnBuild(this);
                     newRest.SetIsAvailable(true);
                     NetSyncManagerRest.Instance.restplacesHO.Add(newRest.restID, newRest);


                     break;
                  case HideoutInteriorModel.UseType.Fireplace:
                     // A fireplace entry stores a flag and, when true, its own data read by the
                     // fireplace's Load.
                     bool isExists = (bool)bf.Deserialize(stream);
                     if (isExists)
                     {
                        bModel.myFire.Load(bf, stream, versionSave);
                     }
                     break;
                  case HideoutInteriorModel.UseType.Nothing:
                     break;
               }
            }

            // Walks restplaces in ascending restID order and adds every unused ID in each gap to
            // the recycle list. IDs 2 and 5 add 0 and 1, then 3 and 4.
            foreach (KeyValuePair<uint, RestplaceNormal> orderedRest in restplacesSERIALIZED)
            {
               // nejprve aktualizuji odstupy v tematickem rade
               newSortedResplace = orderedRest.Value;

               if (newSortedResplace != null)
               {
                  int base_lastSortedResplace = lastSortedResplace == null ? -1 : (int)lastSortedResplace.restID;
                  // With no previous restplace the base is -1; cast to uint, the subtraction
                  // wraps, so for restID 2 the count is 3, and the loop adds base+1 and base+2,
                  // which wrap to 0 and 1.
                  uint count = newSortedResplace.restID - (uint)base_lastSortedResplace;
                  for (uint i = 1; i < count; i++)
                  {
                     NetSyncManagerRest.Instance.NextRestplaceHO_IDs.Add((uint)base_lastSortedResplace + i); // aby sel znovu pouzit, pokud jsou mezi tim nejake volne!
                  }
               }


               lastSortedResplace = newSortedResplace;
            }
         }
         hideoutBehaviours = new List<uint>();
         bool sR4;
         int iBehaviour = 0;
         bool sR5;
         // If look-ahead values are still pending, the first is the behaviour section flag. When
         // it is true, the second is the behaviour count and sR5 comes from the stream; otherwise
         // the second value is sR5.
         if (serialize_DantWantReadFromBF)
         {
            sR4 = (bool)serializeOBJ1;
            if (sR4)
            {
               iBehaviour = (int)serializeOBJ2;
               for (int i = 0; i < iBehaviour; i++)
               {
                  hideoutBehaviours.Add((uint)bf.Deserialize(stream));
               }

               sR5 = (bool)bf.Deserialize(stream);
            }
            else
            {
               sR5 = (bool)serializeOBJ2;
            }
         }
         else
         {
            sR4 = (bool)bf.Deserialize(stream);
            if (sR4)
            {
               iBehaviour = (int)bf.Deserialize(stream);
               for (int i = 0; i < iBehaviour; i++)
               {
                  hideoutBehaviours.Add((uint)bf.Deserialize(stream));
               }
            }
            sR5 = (bool)bf.Deserialize(stream);
         }

         // The older layout ends with four more flags, read so the stream ends at the right
         // position.
         bool aDistract = (bool)bf.Deserialize(stream);
         bool dDistract = (bool)bf.Deserialize(stream);
         bool eDistract = (bool)bf.Deserialize(stream);
         bool fDistract = (bool)bf.Deserialize(stream);
      }
      else
      {
         // Newer layout: interiors are read first, parenting is done in a second pass, and
         // restplaces are read from the interactos section.
         Dictionary<uint, uint> builtInteriorsIndexes = null;

         bool sR3 = (bool)bf.Deserialize(stream);
         if (sR3) // builtInteriors
         {
            builtInteriors = new Dictionary<uint, HideoutInterior>();
            uint iBi = 1;
            builtInteriorsIndexes = new Dictionary<uint, uint>();

            int iBuiltInteriors = (int)bf.Deserialize(stream);

            for (int i = 0; i < iBuiltInteriors; i++)
            {
               uint codeId = (uint)bf.Deserialize(stream);
               uint id = (uint)bf.Deserialize(stream);
               Vector3 position = BinaryFormatterExtension.DeserializeVector(bf, stream);
               float rotationYY = (float)bf.Deserialize(stream);
               int parentCodeId = (int)bf.Deserialize(stream);
               // The stage is present only when this flag is true; otherwise the interior starts
               // at stage 0.
               bool hasActualStage = (bool)bf.Deserialize(stream);
               int actualStage = 0;
               if (hasActualStage)
               {
                  actualStage = (int)bf.Deserialize(stream); // defaultne by to melo byt predani retezem myModel
               }

               // These three flags match the three false values Save writes per interior and are
               // read to keep the stream aligned.
               bool needToActualizeImmediatelyWhenBuild = (bool)bf.Deserialize(stream);

               bool couldNotFindParentCodeIdAlreadyLord = (bool)bf.Deserialize(stream);
               bool actualAllwaysHasChange = (bool)bf.Deserialize(stream);

               HideoutInterior bi = (HideoutInterior)ItemDatabase.GetItem(id, 1);
               bi.actualStage = actualStage;
               HideoutInteriorModel bModel = bi.GetModel();
               bi.GetModel().actHideout = this;
               bModel.enabled = false;

               uint actCodeId;
               // The same compact renumbering as the older layout, starting from 1 with parents
               // reserved on first mention. The mapping is passed to LoadToHO below.
               if (!builtInteriorsIndexes.TryGetValue(codeId, out actCodeId))
               {
                  actCodeId = iBi;
                  builtInteriorsIndexes.Add(codeId, iBi);
                  iBi++;
               }
               bModel.codeId = actCodeId;

               uint actParentCodeId;
               if (parentCodeId != 0)
               {
                  if (!builtInteriorsIndexes.TryGetValue((uint)parentCodeId, out actParentCodeId))
                  {
                     actParentCodeId = iBi;
                     builtInteriorsIndexes.Add((uint)parentCodeId, iBi);
                     iBi++;
                  }
               }
               else
               {
                  actParentCodeId = 0;
               }
               bModel.myFinalParentCodeID = (int)actParentCodeId;

               builtInteriors.Add(bModel.codeId, bi);
               bModel.myFinalPosition = position;
               bModel.transform.localPosition = bModel.myFinalPosition;
               bModel.myFinalRotationY = rotationYY;
               bModel.RotationY = bModel.myFinalRotationY;
               bi.BuildToHideout(this);
            }
         }

         // Parenting after all entries lets a parent follow its child in the file. The rules match
         // Deserialize, except that a known parent is found through GetInteriorModel.
         foreach (KeyValuePair<uint, HideoutInterior> bi in builtInteriors)
         {
            HideoutInteriorModel bModel = bi.Value.GetModel();
            if (bModel == null)
            {
               continue;
            }
            switch (bModel.myFinalParentCodeID)
            {
               case -1:
                  break; // v zapeti je ten rodic
               case 0:
                  bModel.transform.SetParent(PlaceForBuiltInteriors);
                  break;
               default:
                  // A parent code that isn't built resets the link to 0 and places the interior at
                  // the root.
                  if (!builtInteriors.ContainsKey((uint)bModel.myFinalParentCodeID))
                  {
                     bModel.myFinalParentCodeID = 0;
                     bModel.transform.SetParent(PlaceForBuiltInteriors);
                     break;
                  }
                  else
                  {
                     HideoutInteriorModel temp;
                     if (GetInteriorModel((uint)bModel.myFinalParentCodeID, out temp))
                     {
                        bModel.transform.SetParent(temp.transform);
                     }
                     else
                     {
                        bModel.myFinalParentCodeID = 0;
                        bModel.transform.SetParent(PlaceForBuiltInteriors);
                        break;
                     }
                  }
                  break;
            }
            // Restores the stored local position after SetParent kept the world position.
            bModel.transform.localPosition = bModel.myFinalPosition; // return to the original place relation
         }

         // nacteni Interactos
         interactos = new List<BaseInteracto>();
         // This is the section flag Save always writes before the interactos count.
         bool anyRestplaces = (bool)bf.Deserialize(stream);
         if (anyRestplaces)
         {
            RestplaceNormal lastSortedRestplace = null;
            RestplaceNormal newSortedRestplace = null;

            SortedList<uint, RestplaceNormal> restplacesSERIALIZED = new SortedList<uint, RestplaceNormal>();
            int iInteractos = (int)bf.Deserialize(stream);
            for (int i = 0; i < iInteractos; i++)
            {
               BaseInteracto.CategoryInteracto categoryInteracto = (BaseInteracto.CategoryInteracto)bf.Deserialize(stream);
               switch (categoryInteracto)
               {
                  case BaseInteracto.CategoryInteracto.RestplaceNormal:
                     // tosave nepotrenuju na client strane
                     RestplaceNormal newRest = RestplaceNormal.LoadToHO(bf, stream, builtInteriorsIndexes, this);
                     restplacesSERIALIZED.Add(newRest.restID, newRest);
                     break;
               }
            }

            // kdyz se berou z file, tak pozor na Recyclovatelne ID ako u playera
            bool anyWorldRestplaces = NetSyncManagerRest.Instance.NextRestplaceHO_IDs.Count > 0;
            foreach (KeyValuePair<uint, RestplaceNormal> orderedRest in restplacesSERIALIZED)
            {
               // nejprve aktualizuji odstupy v tematickem rade
               newSortedRestplace = orderedRest.Value;

               if (newSortedRestplace != null)
               {
                  int base_lastSortedRestplace = lastSortedRestplace == null ? -1 : (int)lastSortedRestplace.restID;
                  uint count = newSortedRestplace.restID - (uint)base_lastSortedRestplace;
                  for (uint i = 1; i < count; i++)
                  {
                     // A gap ID already in the recycle list is skipped so it is not listed twice.
                     if ((anyWorldRestplaces && NetSyncManagerRest.Instance.NextRestplaceHO_IDs.Contains((uint)base_lastSortedRestplace + i)))
                     {
                        continue;
                     }
                     NetSyncManagerRest.Instance.NextRestplaceHO_IDs.Add((uint)base_lastSortedRestplace + i); // aby sel znovu pouzit, pokud jsou mezi tim nejake volne!
                  }
               }


               lastSortedRestplace = newSortedRestplace;
            }
         }



         hideoutBehaviours = new List<uint>();
         // The behaviour section is a flag, a count and that many raw ids, as Save writes them.
         bool sR4 = (bool)bf.Deserialize(stream);
         if (sR4)
         {
            int iBehaviour = (int)bf.Deserialize(stream);
            for (int i = 0; i < iBehaviour; i++)
            {
               hideoutBehaviours.Add((uint)bf.Deserialize(stream));
            }
         }
         bool sR5 = (bool)bf.Deserialize(stream);



         // Together with sR5 these five reads consume the six closing false flags Save writes.
         bool e1Distract = (bool)bf.Deserialize(stream);
         bool e2Distract = (bool)bf.Deserialize(stream);
         bool e3Distract = (bool)bf.Deserialize(stream);
         bool e4Distract = (bool)bf.Deserialize(stream);
         bool e5Distract = (bool)bf.Deserialize(stream);
      }

      // Both layouts end here. Loadout, behaviours, stash capacity and the blockade are recomputed
      // from what was loaded, using the existing stash if none was read.
      ActualizeLoadout();
      ActualizeBehaviourResult();
      stash.ActualizeCapacityWeight();

      ActualizeBlockade();
   }


   #endregion
}
