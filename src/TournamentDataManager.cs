using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Lazily created singleton that reads and writes tournament records and the one ongoing tournament
/// under the "tournament_data" section.
/// </summary>
public class TournamentDataManager
{
	static TournamentDataManager instance;
	TournamentDataManager ()
	{
	}

	static bool initialized = false;
	public static TournamentDataManager Instance {
		get{ 
			if (!initialized) {
				instance = new TournamentDataManager ();
				initialized = true;
			}
			return instance;
		}
	}

	public void Load (BinaryStorage storage)
	{
		// Read order must mirror Save exactly: record list, ongoing flag, id, competition index,
		// score pairs, biggest fish, then difficulty pairs.
		storage.Seek ("tournament_data");
		List<Tournament> tournaments = TournamentSetup.Instance.tournaments;
		int count = storage.ReadInt ();
		for (int i = 0; i < count; i++) {
			string id = storage.ReadString ();
			int record = storage.ReadInt ();
			// Saved ids with no matching tournament are skipped, so removed tournaments leave
			// their records unused.
			for (int j = 0; j < tournaments.Count; j++) {
				if (tournaments [j].ID.Equals (id)) {
					// save file says i have started this tournament and made this record at it
					tournaments [j].record = record;
				}
			}
		}

		bool isOngoingTournament = storage.ReadBool ();
		if (isOngoingTournament) {
			// read ongoing tournament ID and setup a Tournament instance and set each tournament's score board
			Dictionary<string, int> scores = new Dictionary<string, int> ();
			Dictionary<string, float> aiDifficulties = new Dictionary<string, float> ();

			string id = storage.ReadString ();
			int currentCompetitionIndex = storage.ReadInt ();

			// The difficulty loop below reuses this count, so Save must write exactly as many
			// difficulty pairs as score pairs.
			int pairCount = storage.ReadInt ();
			for (int i = 0; i < pairCount; i++) {
				string aiName = storage.ReadString ();
				int score = storage.ReadInt ();

				scores.Add (aiName, score);
			}

			int k = 0;
			for (; k < tournaments.Count; k++) {
				if (tournaments [k].ID.Equals (id)) {
					tournaments [k].SetOngoing (currentCompetitionIndex);
					tournaments [k].scores = scores;
					break;
				}
			}

			// A saved id that matches no tournament (one an update removed) leaves nothing ongoing.
			if (k == tournaments.Count) {
				return;
			}
			tournaments [k].BiggestFishOwner = storage.ReadString ();
			tournaments [k].biggestFishID = storage.ReadInt ();
			tournaments [k].biggestFishSize = storage.ReadFloat ();

			// load ai difficulties
			for (int i = 0; i < pairCount; i++) {
				string aiName = storage.ReadString ();
				// The -1 argument is passed through for a value that cannot be read.
				float aiDiff = storage.ReadFloat (-1f);

				// this can happen when difficulties are changed but save file exists
				if (!aiDifficulties.ContainsKey(aiName)) {
					aiDifficulties.Add (aiName, aiDiff);
				} else {
					aiDifficulties [aiName] = aiDiff;
				}
			}
			tournaments [k].aiDifficulties = aiDifficulties;
		}

	}

	// Called when first new tournament competition starts
	public void Save (BinaryStorage storage)
	{
		storage.Seek ("tournament_data", true);

		Tournament[] tournaments = TournamentSetup.Instance.GetTournaments ();
		int count = tournaments.Length;
		// Records are written by index from TournamentSetup's list while ids come from
		// GetTournaments, so both must list tournaments in the same order.
		storage.Write (count);
		for (int i = 0; i < count; i++) {
			storage.Write (tournaments [i].ID);
			storage.Write (TournamentSetup.Instance.tournaments [i].record);
		}

		// Write additional data only if some tournament is ongoing

		Tournament currentTournament = Game.CurrentTournament;
		// An ended tournament is saved as not ongoing, so Load restores only the records for it.
		if (currentTournament == null || currentTournament.hasTournamentEnded) {
			// no ongoing tournament so no need to write
			storage.Write (false);
		} else {
			storage.Write (true);

			storage.Write (currentTournament.ID);

			storage.Write (currentTournament.CurrentCompetitionIndex);

			// each opponent name/score pair
			storage.Write (currentTournament.scores.Count);
			foreach (KeyValuePair<string, int> p in currentTournament.scores) {
				string aiName = p.Key;
				int score = p.Value;
				storage.Write (aiName);
				storage.Write (score);
			}

			storage.Write (currentTournament.BiggestFishOwner);
			storage.Write (currentTournament.biggestFishID);
			storage.Write (currentTournament.biggestFishSize);

			// No count precedes these pairs; Load reads them using the score count.
			foreach (KeyValuePair<string,float> p in currentTournament.aiDifficulties) {
				storage.Write (p.Key);
				storage.Write (p.Value);
			}
		}

		storage.Flush ();
	}
}
