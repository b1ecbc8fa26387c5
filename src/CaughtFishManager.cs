/*
 * Records each caught fish as one row of a SQLite table and answers totals, counts and records
 * with aggregate SQL queries. The single instance is created on first use; its constructor opens
 * the shared connection with creation allowed and makes sure the table exists.
 */
using System;
using SQLite4Unity3d;

/// <summary>
/// The player's lifetime catch statistics, one row per caught fish in "FishStatistics.db".
/// </summary>
public class CaughtFishManager
{
    public const string DATABASE = "FishStatistics.db";

    /// <summary>
    /// Row layout of the table; the fish species is stored as its integer enum value.
    /// </summary>
    public class CaughtFishEntry
    {
        public int FishType { get; set; }
        public float Weight { get; set; }
        public string Map { get; set; }
        public DateTime Date { get; set; }
    }

    private static CaughtFishManager instance;
    public static CaughtFishManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CaughtFishManager();
            }
            return instance;
        }
    }

    private readonly SQLiteConnection db;

    private CaughtFishManager()
    {
        db = DatabaseConnection.GetConnection(DATABASE, true).Connection;
        db.CreateTable<CaughtFishEntry>();
    }

    public void AddCaughtFish(Fishes fish, float weight, string map)
    {
        // The date is recorded in local time.
        db.Insert(new CaughtFishEntry { FishType = (int)fish, Weight = weight, Map = map, Date = DateTime.Now });
    }

    public int FishesTotalAmount
    {
        get { return db.ExecuteScalar<int>("SELECT COUNT(*) FROM CaughtFishEntry"); }
    }

    public string FishTotalWeight_string
    {
        // The sum of all weights is returned already formatted by the FishWeight extension.
        get { return db.ExecuteScalar<float>("SELECT SUM(Weight) FROM CaughtFishEntry").FishWeight(); }
    }

    public float GetFishWeightTotal(Fishes fish)
    {
        // The ? parameter is bound to the species' integer value, matching how AddCaughtFish
        // stores it.
        return db.ExecuteScalar<float>("SELECT SUM(Weight) FROM CaughtFishEntry WHERE FishType = ?", (int)fish);
    }

    public int GetFishCount(Fishes fish)
    {
        return db.ExecuteScalar<int>("SELECT COUNT(*) FROM CaughtFishEntry WHERE FishType = ?", (int)fish);
    }

    public float GetFishWeightRecord(Fishes fish)
    {
        // MAX gives the heaviest single catch of the species, which serves as its record.
        return db.ExecuteScalar<float>("SELECT MAX(Weight) FROM CaughtFishEntry WHERE FishType = ?", (int)fish);
    }
}
