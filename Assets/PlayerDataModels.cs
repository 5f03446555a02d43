/*
 * Defines the protobuf-net contracts for saved player state: PlayerData is the root, holding
 * settings, currency, progress and keyed collections, with PlayerData_Battle records keyed by
 * string and Item records keyed by integer, each Item tagged with a Rarity.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

[ProtoContract]
public class PlayerData {

    /// <summary>
    /// Each ProtoMember number identifies its field in the serialized data, so renumbering a member
    /// breaks reading previously saved data.
    /// </summary>
    [ProtoMember(1, IsRequired=true)]
    public int maxLevelDefeated;

    [ProtoMember(2, IsRequired=true)]
    public float goldCoins;

    /// <summary>
    /// A newly constructed PlayerData starts with both volumes at 1.
    /// </summary>
    [ProtoMember(3, IsRequired=true)]
    public float musicVolume = 1;

    /// <summary>
    /// Collections are initialized so a fresh instance has empty, non-null dictionaries.
    /// </summary>
    [ProtoMember(4, IsRequired=true)]
    public Dictionary<string, float> upgradeLevels = new Dictionary<string, float>();

    [ProtoMember(5, IsRequired=true)]
    public Dictionary<int, Item> inventory = new Dictionary<int, Item>();

    [ProtoMember(6, IsRequired=true)]
    public Dictionary<string, int> magic = new Dictionary<string, int>();

    [ProtoMember(7, IsRequired=true)]
    public float fxVolume = 1;

    [ProtoMember(10, IsRequired=true)]
    public Dictionary<string, PlayerData_Battle> battles = new Dictionary<string, PlayerData_Battle>();

    [ProtoMember(11, IsRequired=true)]
    public Dictionary<string, float> stats = new Dictionary<string, float>();

    [ProtoMember(12, IsRequired=true)]
    public Dictionary<string, string> tags = new Dictionary<string, string>();

    /// <summary>
    /// A new instance starts at DateTime.MinValue, earlier than any real timestamp.
    /// </summary>
    [ProtoMember(20, IsRequired=true)]
    public DateTime lastRestockTime = DateTime.MinValue;

    [ProtoMember(21, IsRequired=true)]
    public float lastRestockRelevantLevel;
}

[ProtoContract]
public class PlayerData_Battle {

    [ProtoMember(201, IsRequired=true)]
    public bool completed;

    [ProtoMember(202, IsRequired=true)]
    public float score;

    [ProtoMember(203, IsRequired=true)]
    public Dictionary<string, float> stats = new Dictionary<string, float>();

    [ProtoMember(204, IsRequired=true)]
    public bool completedHardcore;
}

[ProtoContract]
public class Item {

    [ProtoMember(101, IsRequired=true)]
    public string name;

    [ProtoMember(102, IsRequired=true)]
    public string type;

    [ProtoMember(103, IsRequired=true)]
    public string model;

    [ProtoMember(104, IsRequired=true)]
    public float level;

    [ProtoMember(105, IsRequired=true)]
    public Rarity rarity;

    [ProtoMember(106, IsRequired=true)]
    public Dictionary<string, float> affixes = new Dictionary<string, float>();

    [ProtoMember(107, IsRequired=true)]
    public float averageAffixRoll;
}

/// <summary>
/// Members take implicit values 0 to 3 in declaration order, so inserting or reordering them
/// changes what saved numbers mean.
/// </summary>
[ProtoContract]
public enum Rarity {
    Magic,
    Epic,
    Legendary,
    Artifact }
