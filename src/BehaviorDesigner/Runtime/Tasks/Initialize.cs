using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskCategory("Manager/Start")]
	[TaskDescription("Sets attributes, route and relocates the NPC in the route start position.")]
	public class Initialize : Action
	{
		public SharedArchetype archetype;
		public SharedAIManager manager;

		public SharedInt patiencePoints;
		public SharedFloat speed;
		public SharedFloat strength;
		public SharedFloat time;

		//default possible path
		private PlaceOfInterest.PlaceType[] allMainTargets;
		private PlaceOfInterest.PlaceType[] allSubTargets;

		//destination can't be the same as removal place
		private PlaceOfInterest.PlaceType bannedPlace = PlaceOfInterest.PlaceType.Null;
		private TaskStatus taskStatus = TaskStatus.Success;

		/// <summary>
		/// The route is built once here; OnUpdate only reports the result. The banned place and
		/// route are reset so a restarted tree starts empty.
		/// </summary>
		public override void OnStart()
		{
			int maxSubTargets = 0;
			bannedPlace = PlaceOfInterest.PlaceType.Null;

			//clear path
			Owner.Targets.Clear();
			manager.Value.Attributes.GetDefaultAttributes(this, ref allMainTargets, ref allSubTargets, ref maxSubTargets);
			taskStatus = SetupRoute(ref maxSubTargets);
		}

		public override TaskStatus OnUpdate()
		{
			return taskStatus;
		}

		/// <summary>
		/// Dirty cluster: only an end place is chosen and the NPC goes to a cluster node. Otherwise
		/// start and end are chosen, the NPC moves to the start, and the start is dropped. A
		/// sub-target may then go in front.
		/// </summary>
		private TaskStatus SetupRoute(ref int maxSubTargets)
		{
			POIManager poiManager = manager.Value.poiManager;
			POICluster cluster = Owner.Cluster;

			if(cluster == null) return TaskStatus.Failure;

			if(cluster.dirty == true)
			{
				ChooseEndPlace(poiManager, cluster);
				// Only the end place is needed here.
				if(Owner.Targets.Count < 1)
				{
					return TaskStatus.Failure;
				}
				transform.localPosition = poiManager.GetNodeFromCluster(cluster);
				ChooseSubRoute(poiManager, cluster, ref maxSubTargets);
			}
			else
			{
				ChooseStartPlace(poiManager, cluster);
				ChooseEndPlace(poiManager, cluster);
				// Both start and end must have been found.
				if(Owner.Targets.Count < 2)
				{
					return TaskStatus.Failure;
				}

				PlaceOfInterest startplace = Owner.Targets.First.Value;
				transform.localPosition = startplace.GetPosition();
				transform.rotation = startplace.GetRotation();
				startplace.lastTimeUsed = time.Value;
				// The NPC already stands at the start, so the route begins at the next target.
				Owner.Targets.RemoveFirst();

				ChooseSubRoute(poiManager, cluster, ref maxSubTargets);
			}

			return TaskStatus.Success;
		}

		/// <summary>
		/// Tries each main target type once, starting at a random one and wrapping; with 4 types
		/// and a start of 2 the order is 2,3,0,1. If none fits, the route is unchanged. The array
		/// must not be empty, because index 0 is read.
		/// </summary>
		private void ChooseStartPlace(POIManager poiManager, POICluster cluster)
		{
			//randomize choosing the start place from possible POI
			int random = Random.Range(0, allMainTargets.Length);
			int index = random;
			int size = default(int);

			do
			{
				PlaceOfInterest place = poiManager.GetPlace(allMainTargets[index], cluster, ref size);
				//entrance type POI or wasn't availabele to start
				if(place == null || poiManager.startPlaceAvailable(allMainTargets[index]) == false
					|| (place = poiManager.TryGetValidPlace(place, cluster, size, time.Value)) == null)
				{
					index++;
					if(index >= allMainTargets.Length) index = 0;
					continue;
				}

				//otherwise good
				Owner.Targets.AddFirst(place);
				//prepare the banned targed
				if(poiManager.CanBePOIReused(allMainTargets[index]) == false)
				{
					bannedPlace = allMainTargets[index];
				}

				break;
			}
			while(random != index);
		}

		private void ChooseEndPlace(POIManager poiManager, POICluster cluster)
		{
			//randomize choosing the end place from possible POI
			int random = Random.Range(0, allMainTargets.Length);
			int index = random;
			int placeIndex = 0;

			do
			{
				int size;
				// placeIndex is passed on to GetNextPlace below.
				PlaceOfInterest exit = poiManager.GetPlace(allMainTargets[index], cluster, ref placeIndex, out size);
				//exit type POI or wasn't availabele as exit
				if(exit == null || poiManager.exitPlaceAvailable(allMainTargets[index]) == false || exit.getPlaceType == bannedPlace)
				{
					index++;
					if(index >= allMainTargets.Length) index = 0;
					continue;
				}

				//asume start can be an exit, because could be an entrance either, but not as exit
				if(IsStartPlace(exit, size))
				{
					exit = poiManager.GetNextPlace(allMainTargets[index], cluster, placeIndex);
					//start and end can't be the same
					if(exit == Owner.Targets.First.Value)
					{
						index++;
						if(index >= allMainTargets.Length) index = 0;
						continue;
					}
				}

				//otherwise good
				Owner.Targets.AddLast(exit);
				break;
			}
			while(random != index);
		}

		/// <summary>
		/// Adds at most one sub-target, in front of the end. With one target on the route it is
		/// added only when randomAmount is at least 1; maxSubTargets 2 gives a 2-in-3 chance.
		/// </summary>
		private void ChooseSubRoute(POIManager poiManager, POICluster cluster, ref int maxSubTargets)
		{
			//randomize a subroute
			int randomAmount = Random.Range(0, maxSubTargets + 1);
			int randomIndex = Random.Range(0, allSubTargets.Length);
			int index = randomIndex;

			while(Owner.Targets.Count < randomAmount + 1)
			{
				PlaceOfInterest subTarget = poiManager.GetPlace(allSubTargets[index], cluster);
				//entrance type POI or wasn't availabele as start || reusable type got banned
				if(subTarget == null || poiManager.startPlaceAvailable(allSubTargets[index]) == false
					|| subTarget.getPlaceType == bannedPlace)
				{
					index++;
					if(index >= allSubTargets.Length) index = 0;
					
					// Stops after a full wrap so a search with no valid place ends.
					if(randomIndex == index)
					{
						break;
					}
					continue;
				}

				//otherwise good
				Owner.Targets.AddFirst(subTarget);
				break;
			}
		}

		private bool IsStartPlace(PlaceOfInterest exit, int size)
		{
			//start place and size == 1 (start place is with default size of 1 all the time)
			if(Owner.Targets.Count > 0 && exit == Owner.Targets.First.Value && size <= 1) return true;
			return false;
		}
	}
}
