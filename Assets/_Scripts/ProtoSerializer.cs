/*
 * Converts a fixed set of save-data types (Item, PlayerData, PlayerData_Battle, Rarity and five
 * dictionary-entry pair types) to and from the protobuf wire format, as a protobuf-net TypeModel
 * that needs no reflection. GetKeyImpl turns a Type into its index in knownTypes. The base model
 * then passes that key to Serialize or Deserialize, whose switches route to a typed Write or Read
 * overload. Nested objects and dictionary entries travel as length-prefixed sub-messages bracketed
 * by StartSubItem/EndSubItem. Each dictionary becomes a repeated field of pair messages, with the
 * key as field 1 and the value as field 2. Readers loop over field headers, create their target
 * lazily, and skip field numbers they don't know.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// Sealed TypeModel whose only state is the static knownTypes table; every other member is a
/// stateless static writer or reader working on the ProtoWriter or ProtoReader it is handed.
/// </summary>
public sealed class ProtoSerializer : TypeModel
{
	/// <summary>
	/// A type's position in this array is its key, and both switches below hard-code those
	/// positions. For example, Rarity sits at index 3, so it is handled by case 3 in Serialize and
	/// Deserialize. Inserting or reordering entries shifts every later key, so the array and both
	/// switches must change together.
	/// </summary>
	private static readonly Type[] knownTypes = new Type[]
	{
		typeof(Item),
		typeof(PlayerData),
		typeof(PlayerData_Battle),
		typeof(Rarity),
		typeof(KeyValuePair<string, float>),
		typeof(KeyValuePair<int, Item>),
		typeof(KeyValuePair<string, int>),
		typeof(KeyValuePair<string, PlayerData_Battle>),
		typeof(KeyValuePair<string, string>)
	};

	protected override int GetKeyImpl(Type type)
	{
		// Array.IndexOf compares Type objects exactly, so a subclass of a listed type, or any
		// unlisted type, yields -1, which matches no case in either switch.
		return Array.IndexOf<Type>(knownTypes, type);
	}

	protected override void Serialize(int key, object value, ProtoWriter dest)
	{
		// The key comes from GetKeyImpl, so value is cast to the type at that index of knownTypes;
		// a key outside 0–8 reaches default and writes nothing.
		switch (key)
		{
		case 0:
			ProtoSerializer.Write((Item)value, dest);
			break;
		case 1:
			ProtoSerializer.Write((PlayerData)value, dest);
			break;
		case 2:
			ProtoSerializer.Write((PlayerData_Battle)value, dest);
			break;
		case 3:
			ProtoSerializer.Write((Rarity)value, dest);
			break;
		case 4:
			ProtoSerializer.Write((KeyValuePair<string, float>)value, dest);
			break;
		case 5:
			ProtoSerializer.Write((KeyValuePair<int, Item>)value, dest);
			break;
		case 6:
			ProtoSerializer.Write((KeyValuePair<string, int>)value, dest);
			break;
		case 7:
			ProtoSerializer.Write((KeyValuePair<string, PlayerData_Battle>)value, dest);
			break;
		case 8:
			ProtoSerializer.Write((KeyValuePair<string, string>)value, dest);
			break;
		default:
			break;
		}
	}

	protected override object Deserialize(int key, object value, ProtoReader source)
	{
		// Stays null for any key without a case below.
		object result = null;
		switch (key)
		{
		case 0:
			// The three class types can take value as-is: a null value casts to a null reference,
			// and the Read overload then builds a new instance. The struct and enum types at keys
			// 3–8 go through helpers instead, because unboxing a null object into a value type
			// would throw.
			result = ProtoSerializer.Read((Item)value, source);
			break;
		case 1:
			result = ProtoSerializer.Read((PlayerData)value, source);
			break;
		case 2:
			result = ProtoSerializer.Read((PlayerData_Battle)value, source);
			break;
		case 3:
			result = ProtoSerializer.ReadRarity(value, source);
			break;
		case 4:
			result = ProtoSerializer.ReadStringSinglePair(value, source);
			break;
		case 5:
			result = ProtoSerializer.ReadIntItemPair(value, source);
			break;
		case 6:
			result = ProtoSerializer.ReadStringIntPair(value, source);
			break;
		case 7:
			result = ProtoSerializer.ReadStringBattlePair(value, source);
			break;
		case 8:
			result = ProtoSerializer.ReadStringStringPair(value, source);
			break;
		}
		return result;
	}

	/// <summary>
	/// Unboxing null straight to Rarity would throw, so a missing value is replaced by
	/// default(Rarity) before the typed Read is called.
	/// </summary>
	internal static object ReadRarity(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(Rarity), source);
		}
		return ProtoSerializer.Read((Rarity)value, source);
	}

	/// <summary>
	/// Same null-to-default pattern as ReadRarity. The default pair starts the read with a null key
	/// and 0f, and those stay if the message lacks fields 1 or 2.
	/// </summary>
	internal static object ReadStringSinglePair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, float>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, float>)value, source);
	}

	/// <summary>
	/// Null-to-default wrapper for the int-to-Item entry; a default pair starts with key 0 and a
	/// null Item, so the Item is created only when field 2 is present.
	/// </summary>
	internal static object ReadIntItemPair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<int, Item>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<int, Item>)value, source);
	}

	/// <summary>
	/// Null-to-default wrapper for the string-to-int entry; the default pair starts the read with a
	/// null key and value 0.
	/// </summary>
	internal static object ReadStringIntPair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, int>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, int>)value, source);
	}

	/// <summary>
	/// Null-to-default wrapper for the string-to-PlayerData_Battle entry; the default pair starts
	/// with a null key and a null battle.
	/// </summary>
	internal static object ReadStringBattlePair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, PlayerData_Battle>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, PlayerData_Battle>)value, source);
	}

	/// <summary>
	/// Null-to-default wrapper for the string-to-string entry; the default pair starts the read
	/// with both key and value null.
	/// </summary>
	internal static object ReadStringStringPair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, string>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, string>)value, source);
	}

	/// <summary>
	/// Writes Item as fields 101–107. An instance of a derived type is rejected, because only
	/// Item's own members are emitted. The string fields are written only when non-null, so a null
	/// string is simply absent and a later read leaves that member as it was. level and
	/// averageAffixRoll are always written as 32-bit floats.
	/// </summary>
	private static void Write(Item obj, ProtoWriter dest)
	{
		if (obj.GetType() != typeof(Item))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(Item), obj.GetType());
		}
		if (obj.name != null)
		{
			ProtoWriter.WriteFieldHeader(101, WireType.String, dest);
			ProtoWriter.WriteString(obj.name, dest);
		}
		if (obj.type != null)
		{
			ProtoWriter.WriteFieldHeader(102, WireType.String, dest);
			ProtoWriter.WriteString(obj.type, dest);
		}
		if (obj.model != null)
		{
			ProtoWriter.WriteFieldHeader(103, WireType.String, dest);
			ProtoWriter.WriteString(obj.model, dest);
		}
		ProtoWriter.WriteFieldHeader(104, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.level, dest);
		// Rarity is written inline here as an explicit wire number, not as the enum's underlying
		// value. Magic→0, Epic→1, Legendary→2, Artifact→3; any other value throws through
		// ThrowEnumException.
		Rarity rarity = obj.rarity;
		ProtoWriter.WriteFieldHeader(105, WireType.Variant, dest);
		switch (rarity)
		{
		case Rarity.Magic:
			ProtoWriter.WriteInt32(0, dest);
			break;
		case Rarity.Epic:
			ProtoWriter.WriteInt32(1, dest);
			break;
		case Rarity.Legendary:
			ProtoWriter.WriteInt32(2, dest);
			break;
		case Rarity.Artifact:
			ProtoWriter.WriteInt32(3, dest);
			break;
		default:
			ProtoWriter.ThrowEnumException(dest, rarity);
			break;
		}
		// Both a null and an empty dictionary write nothing, so neither is told apart on read.
		// Each entry otherwise becomes its own field-106 sub-message.
		if (obj.affixes != null)
		{
			foreach (KeyValuePair<string, float> item in obj.affixes)
			{
				ProtoWriter.WriteFieldHeader(106, WireType.String, dest);
				// StartSubItem opens a length-prefixed frame that EndSubItem must close with the
				// same token, after the pair's fields are written inside it.
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		ProtoWriter.WriteFieldHeader(107, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.averageAffixRoll, dest);
	}

	/// <summary>
	/// Reads fields until ReadFieldHeader returns 0, which marks the end of the message or the
	/// enclosing sub-item. When obj is null, each branch first creates an Item and notes it with
	/// the reader, and only then assigns. When obj is non-null, fields are merged into the given
	/// instance. The order of fields on the wire does not matter, and a repeated scalar field keeps
	/// its last value.
	/// </summary>
	private static Item Read(Item obj, ProtoReader source)
	{
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 101)
			{
				if (field != 102)
				{
					if (field != 103)
					{
						if (field != 104)
						{
							if (field != 105)
							{
								if (field != 106)
								{
									if (field != 107)
									{
										if (obj == null)
										{
											obj = new Item();
											ProtoReader.NoteObject(obj, source);
										}
										// Unknown field numbers, for example from a newer writer,
										// are skipped. The Item is still created first, so a
										// message made only of unknown fields still yields an
										// object.
										source.SkipField();
									}
									else
									{
										if (obj == null)
										{
											obj = new Item();
											ProtoReader.NoteObject(obj, source);
										}
										obj.averageAffixRoll = source.ReadSingle();
									}
								}
								else
								{
									if (obj == null)
									{
										obj = new Item();
										ProtoReader.NoteObject(obj, source);
									}
									// Merges into any existing affixes dictionary and allocates
									// one only when the member is null.
									Dictionary<string, float> dictionary = obj.affixes;
									Dictionary<string, float> existing = dictionary;
									if (dictionary == null)
									{
										dictionary = new Dictionary<string, float>();
									}
									// Consecutive entries share one field number.
									// TryReadFieldHeader consumes the next header only if it
									// repeats that number; otherwise it leaves the header for the
									// outer loop. For example, three 106 entries followed by 107
									// give three passes here, and then 107 is handled by the outer
									// loop.
									int fieldNumber = source.FieldNumber;
									do
									{
										ICollection<KeyValuePair<string, float>> values = dictionary;
										SubItemToken token = ProtoReader.StartSubItem(source);
										KeyValuePair<string, float> item = ProtoSerializer.Read(default(KeyValuePair<string, float>), source);
										ProtoReader.EndSubItem(token, source);
										// Adding through ICollection on a Dictionary throws on a
										// duplicate key, so a stream that repeats a key, or a key
										// already in the merged dictionary, fails the read.
										values.Add(item);
									}
									while (source.TryReadFieldHeader(fieldNumber));
									// The member is assigned only when a new dictionary was
									// allocated; an existing one was already filled in place.
									if (existing != dictionary)
									{
										obj.affixes = dictionary;
									}
								}
							}
							else
							{
								if (obj == null)
								{
									obj = new Item();
									ProtoReader.NoteObject(obj, source);
								}
								// Reverses the wire mapping used in Write(Item). For example, a
								// wire value of 2 becomes Legendary, and any value outside 0–3
								// throws through ThrowEnumException.
								int rarityValue = source.ReadInt32();
								Rarity rarity = default(Rarity);
								if (rarityValue != 0)
								{
									if (rarityValue != 1)
									{
										if (rarityValue != 2)
										{
											if (rarityValue != 3)
											{
												source.ThrowEnumException(typeof(Rarity), rarityValue);
											}
											else
											{
												rarity = Rarity.Artifact;
											}
										}
										else
										{
											rarity = Rarity.Legendary;
										}
									}
									else
									{
										rarity = Rarity.Epic;
									}
								}
								else
								{
									rarity = Rarity.Magic;
								}
								obj.rarity = rarity;
							}
						}
						else
						{
							if (obj == null)
							{
								obj = new Item();
								ProtoReader.NoteObject(obj, source);
							}
							obj.level = source.ReadSingle();
						}
					}
					else
					{
						if (obj == null)
						{
							obj = new Item();
							ProtoReader.NoteObject(obj, source);
						}
						// A null from ReadString leaves the existing value of model in place; name
						// and type below follow the same rule.
						string model = source.ReadString();
						if (model != null)
						{
							obj.model = model;
						}
					}
				}
				else
				{
					if (obj == null)
					{
						obj = new Item();
						ProtoReader.NoteObject(obj, source);
					}
					string type = source.ReadString();
					if (type != null)
					{
						obj.type = type;
					}
				}
			}
			else
			{
				if (obj == null)
				{
					obj = new Item();
					ProtoReader.NoteObject(obj, source);
				}
				string name = source.ReadString();
				if (name != null)
				{
					obj.name = name;
				}
			}
		}
		// Handles an empty message, which never enters the loop: it still returns a new, noted
		// Item rather than null.
		if (obj == null)
		{
			obj = new Item();
			ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Writes PlayerData as fields 1–7, 10–12, 20 and 21. The read side must use the same numbers.
	/// The ints and floats and the restock time are always written, while each dictionary is
	/// written entry by entry only when non-null.
	/// </summary>
	private static void Write(PlayerData obj, ProtoWriter dest)
	{
		if (obj.GetType() != typeof(PlayerData))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(PlayerData), obj.GetType());
		}
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		ProtoWriter.WriteInt32(obj.maxLevelDefeated, dest);
		ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.goldCoins, dest);
		ProtoWriter.WriteFieldHeader(3, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.musicVolume, dest);
		if (obj.upgradeLevels != null)
		{
			foreach (KeyValuePair<string, float> item in obj.upgradeLevels)
			{
				ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		if (obj.inventory != null)
		{
			// Each inventory slot becomes a field-5 pair whose int key is always written and whose
			// Item value is nested only when non-null.
			foreach (KeyValuePair<int, Item> item in obj.inventory)
			{
				ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		if (obj.magic != null)
		{
			foreach (KeyValuePair<string, int> item in obj.magic)
			{
				ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		ProtoWriter.WriteFieldHeader(7, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.fxVolume, dest);
		if (obj.battles != null)
		{
			foreach (KeyValuePair<string, PlayerData_Battle> item in obj.battles)
			{
				ProtoWriter.WriteFieldHeader(10, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		if (obj.stats != null)
		{
			foreach (KeyValuePair<string, float> item in obj.stats)
			{
				ProtoWriter.WriteFieldHeader(11, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		if (obj.tags != null)
		{
			foreach (KeyValuePair<string, string> item in obj.tags)
			{
				ProtoWriter.WriteFieldHeader(12, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		ProtoWriter.WriteFieldHeader(20, WireType.String, dest);
		// The field-20 header is declared as WireType.String because BclHelpers writes the
		// DateTime as a nested length-prefixed message, not a single scalar.
		BclHelpers.WriteDateTime(obj.lastRestockTime, dest);
		ProtoWriter.WriteFieldHeader(21, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.lastRestockRelevantLevel, dest);
	}

	/// <summary>
	/// Mirrors Write(PlayerData) using the same lazy-create, merge and skip pattern as Read(Item).
	/// Numbers the writer never uses, such as 8 and 9, fall through to SkipField.
	/// </summary>
	private static PlayerData Read(PlayerData obj, ProtoReader source)
	{
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 1)
			{
				if (field != 2)
				{
					if (field != 3)
					{
						if (field != 4)
						{
							if (field != 5)
							{
								if (field != 6)
								{
									if (field != 7)
									{
										if (field != 10)
										{
											if (field != 11)
											{
												if (field != 12)
												{
													if (field != 20)
													{
														if (field != 21)
														{
															if (obj == null)
															{
																obj = new PlayerData();
																ProtoReader.NoteObject(obj, source);
															}
															source.SkipField();
														}
														else
														{
															if (obj == null)
															{
																obj = new PlayerData();
																ProtoReader.NoteObject(obj, source);
															}
															obj.lastRestockRelevantLevel = source.ReadSingle();
														}
													}
													else
													{
														if (obj == null)
														{
															obj = new PlayerData();
															ProtoReader.NoteObject(obj, source);
														}
														// Reads back the nested DateTime message written by
														// BclHelpers.WriteDateTime under field 20.
														obj.lastRestockTime = BclHelpers.ReadDateTime(source);
													}
												}
												else
												{
													if (obj == null)
													{
														obj = new PlayerData();
														ProtoReader.NoteObject(obj, source);
													}
													Dictionary<string, string> dictionary = obj.tags;
													Dictionary<string, string> existing = dictionary;
													if (dictionary == null)
													{
														dictionary = new Dictionary<string, string>();
													}
													// Same repeated-entry loop as for affixes, gathering
													// consecutive field-12 entries into tags; a
													// duplicate tag key throws on Add.
													int fieldNumber = source.FieldNumber;
													do
													{
														ICollection<KeyValuePair<string, string>> values = dictionary;
														SubItemToken token = ProtoReader.StartSubItem(source);
														KeyValuePair<string, string> item = ProtoSerializer.Read(default(KeyValuePair<string, string>), source);
														ProtoReader.EndSubItem(token, source);
														values.Add(item);
													}
													while (source.TryReadFieldHeader(fieldNumber));
													if (existing != dictionary)
													{
														obj.tags = dictionary;
													}
												}
											}
											else
											{
												if (obj == null)
												{
													obj = new PlayerData();
													ProtoReader.NoteObject(obj, source);
												}
												Dictionary<string, float> dictionary = obj.stats;
												Dictionary<string, float> existing = dictionary;
												if (dictionary == null)
												{
													dictionary = new Dictionary<string, float>();
												}
												int fieldNumber = source.FieldNumber;
												do
												{
													ICollection<KeyValuePair<string, float>> values = dictionary;
													SubItemToken token = ProtoReader.StartSubItem(source);
													KeyValuePair<string, float> item = ProtoSerializer.Read(default(KeyValuePair<string, float>), source);
													ProtoReader.EndSubItem(token, source);
													values.Add(item);
												}
												while (source.TryReadFieldHeader(fieldNumber));
												if (existing != dictionary)
												{
													obj.stats = dictionary;
												}
											}
										}
										else
										{
											if (obj == null)
											{
												obj = new PlayerData();
												ProtoReader.NoteObject(obj, source);
											}
											Dictionary<string, PlayerData_Battle> dictionary = obj.battles;
											Dictionary<string, PlayerData_Battle> existing = dictionary;
											if (dictionary == null)
											{
												dictionary = new Dictionary<string, PlayerData_Battle>();
											}
											// Each battle entry's nested PlayerData_Battle is
											// decoded inside its own pair sub-message by the pair
											// reader.
											int fieldNumber = source.FieldNumber;
											do
											{
												ICollection<KeyValuePair<string, PlayerData_Battle>> values = dictionary;
												SubItemToken token = ProtoReader.StartSubItem(source);
												KeyValuePair<string, PlayerData_Battle> item = ProtoSerializer.Read(default(KeyValuePair<string, PlayerData_Battle>), source);
												ProtoReader.EndSubItem(token, source);
												values.Add(item);
											}
											while (source.TryReadFieldHeader(fieldNumber));
											if (existing != dictionary)
											{
												obj.battles = dictionary;
											}
										}
									}
									else
									{
										if (obj == null)
										{
											obj = new PlayerData();
											ProtoReader.NoteObject(obj, source);
										}
										obj.fxVolume = source.ReadSingle();
									}
								}
								else
								{
									if (obj == null)
									{
										obj = new PlayerData();
										ProtoReader.NoteObject(obj, source);
									}
									Dictionary<string, int> dictionary = obj.magic;
									Dictionary<string, int> existing = dictionary;
									if (dictionary == null)
									{
										dictionary = new Dictionary<string, int>();
									}
									int fieldNumber = source.FieldNumber;
									do
									{
										ICollection<KeyValuePair<string, int>> values = dictionary;
										SubItemToken token = ProtoReader.StartSubItem(source);
										KeyValuePair<string, int> item = ProtoSerializer.Read(default(KeyValuePair<string, int>), source);
										ProtoReader.EndSubItem(token, source);
										values.Add(item);
									}
									while (source.TryReadFieldHeader(fieldNumber));
									if (existing != dictionary)
									{
										obj.magic = dictionary;
									}
								}
							}
							else
							{
								if (obj == null)
								{
									obj = new PlayerData();
									ProtoReader.NoteObject(obj, source);
								}
								Dictionary<int, Item> dictionary = obj.inventory;
								Dictionary<int, Item> existing = dictionary;
								if (dictionary == null)
								{
									dictionary = new Dictionary<int, Item>();
								}
								// Inventory entries are keyed by slot number; two entries with the
								// same int key make Add throw.
								int fieldNumber = source.FieldNumber;
								do
								{
									ICollection<KeyValuePair<int, Item>> values = dictionary;
									SubItemToken token = ProtoReader.StartSubItem(source);
									KeyValuePair<int, Item> item = ProtoSerializer.Read(default(KeyValuePair<int, Item>), source);
									ProtoReader.EndSubItem(token, source);
									values.Add(item);
								}
								while (source.TryReadFieldHeader(fieldNumber));
								if (existing != dictionary)
								{
									obj.inventory = dictionary;
								}
							}
						}
						else
						{
							if (obj == null)
							{
								obj = new PlayerData();
								ProtoReader.NoteObject(obj, source);
							}
							Dictionary<string, float> dictionary = obj.upgradeLevels;
							Dictionary<string, float> existing = dictionary;
							if (dictionary == null)
							{
								dictionary = new Dictionary<string, float>();
							}
							// Field 4 fills upgradeLevels with the same string-to-float pair
							// reader used for stats and affixes.
							int fieldNumber = source.FieldNumber;
							do
							{
								ICollection<KeyValuePair<string, float>> values = dictionary;
								SubItemToken token = ProtoReader.StartSubItem(source);
								KeyValuePair<string, float> item = ProtoSerializer.Read(default(KeyValuePair<string, float>), source);
								ProtoReader.EndSubItem(token, source);
								values.Add(item);
							}
							while (source.TryReadFieldHeader(fieldNumber));
							if (existing != dictionary)
							{
								obj.upgradeLevels = dictionary;
							}
						}
					}
					else
					{
						if (obj == null)
						{
							obj = new PlayerData();
							ProtoReader.NoteObject(obj, source);
						}
						obj.musicVolume = source.ReadSingle();
					}
				}
				else
				{
					if (obj == null)
					{
						obj = new PlayerData();
						ProtoReader.NoteObject(obj, source);
					}
					obj.goldCoins = source.ReadSingle();
				}
			}
			else
			{
				if (obj == null)
				{
					obj = new PlayerData();
					ProtoReader.NoteObject(obj, source);
				}
				obj.maxLevelDefeated = source.ReadInt32();
			}
		}
		// An empty PlayerData message still yields a new object with default members and null
		// dictionaries.
		if (obj == null)
		{
			obj = new PlayerData();
			ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Writes a battle record as fields 201–204. The booleans go out as varints and score as a
	/// 32-bit float, all written every time; stats entries are written only when the dictionary is
	/// non-null.
	/// </summary>
	private static void Write(PlayerData_Battle obj, ProtoWriter dest)
	{
		if (obj.GetType() != typeof(PlayerData_Battle))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(PlayerData_Battle), obj.GetType());
		}
		ProtoWriter.WriteFieldHeader(201, WireType.Variant, dest);
		ProtoWriter.WriteBoolean(obj.completed, dest);
		ProtoWriter.WriteFieldHeader(202, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.score, dest);
		if (obj.stats != null)
		{
			foreach (KeyValuePair<string, float> item in obj.stats)
			{
				ProtoWriter.WriteFieldHeader(203, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		ProtoWriter.WriteFieldHeader(204, WireType.Variant, dest);
		ProtoWriter.WriteBoolean(obj.completedHardcore, dest);
	}

	/// <summary>
	/// Same loop shape as the other readers. A missing field leaves the member's default, or its
	/// existing value when merging into a given instance.
	/// </summary>
	private static PlayerData_Battle Read(PlayerData_Battle obj, ProtoReader source)
	{
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 201)
			{
				if (field != 202)
				{
					if (field != 203)
					{
						if (field != 204)
						{
							if (obj == null)
							{
								obj = new PlayerData_Battle();
								ProtoReader.NoteObject(obj, source);
							}
							source.SkipField();
						}
						else
						{
							if (obj == null)
							{
								obj = new PlayerData_Battle();
								ProtoReader.NoteObject(obj, source);
							}
							obj.completedHardcore = source.ReadBoolean();
						}
					}
					else
					{
						if (obj == null)
						{
							obj = new PlayerData_Battle();
							ProtoReader.NoteObject(obj, source);
						}
						Dictionary<string, float> dictionary = obj.stats;
						Dictionary<string, float> existing = dictionary;
						if (dictionary == null)
						{
							dictionary = new Dictionary<string, float>();
						}
						// Consecutive field-203 entries are merged into stats; a repeated key
						// throws on Add.
						int fieldNumber = source.FieldNumber;
						do
						{
							ICollection<KeyValuePair<string, float>> values = dictionary;
							SubItemToken token = ProtoReader.StartSubItem(source);
							KeyValuePair<string, float> item = ProtoSerializer.Read(default(KeyValuePair<string, float>), source);
							ProtoReader.EndSubItem(token, source);
							values.Add(item);
						}
						while (source.TryReadFieldHeader(fieldNumber));
						if (existing != dictionary)
						{
							obj.stats = dictionary;
						}
					}
				}
				else
				{
					if (obj == null)
					{
						obj = new PlayerData_Battle();
						ProtoReader.NoteObject(obj, source);
					}
					obj.score = source.ReadSingle();
				}
			}
			else
			{
				if (obj == null)
				{
					obj = new PlayerData_Battle();
					ProtoReader.NoteObject(obj, source);
				}
				obj.completed = source.ReadBoolean();
			}
		}
		if (obj == null)
		{
			obj = new PlayerData_Battle();
			ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Used only when a Rarity is serialized on its own through key 3. It writes the wire number
	/// under field 1, with the same 0–3 mapping as the inline write in Write(Item).
	/// </summary>
	private static void Write(Rarity obj, ProtoWriter dest)
	{
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		switch (obj)
		{
		case Rarity.Magic:
			ProtoWriter.WriteInt32(0, dest);
			break;
		case Rarity.Epic:
			ProtoWriter.WriteInt32(1, dest);
			break;
		case Rarity.Legendary:
			ProtoWriter.WriteInt32(2, dest);
			break;
		case Rarity.Artifact:
			ProtoWriter.WriteInt32(3, dest);
			break;
		default:
			ProtoWriter.ThrowEnumException(dest, obj);
			break;
		}
	}

	/// <summary>
	/// obj is not consulted; the result depends only on the Int32 read from the current position.
	/// Values 0–3 map back to Magic, Epic, Legendary and Artifact, and anything else goes to
	/// ThrowEnumException.
	/// </summary>
	private static Rarity Read(Rarity obj, ProtoReader source)
	{
		int value = source.ReadInt32();
		switch (value)
		{
		case 0:
			return Rarity.Magic;
		case 1:
			return Rarity.Epic;
		case 2:
			return Rarity.Legendary;
		case 3:
			return Rarity.Artifact;
		}
		source.ThrowEnumException(typeof(Rarity), value);
		return default(Rarity);
	}

	/// <summary>
	/// Pair message for string-to-float dictionaries. A null key is left out, while the float value
	/// is always written under field 2.
	/// </summary>
	private static void Write(KeyValuePair<string, float> obj, ProtoWriter dest)
	{
		string key = obj.Key;
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(key, dest);
		}
		ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(obj.Value, dest);
	}

	/// <summary>
	/// Starts from the incoming pair's key and value, so fields missing from the message keep those
	/// starting values. Starting from a default pair, a message with only field 2 gives a null key.
	/// </summary>
	private static KeyValuePair<string, float> Read(KeyValuePair<string, float> obj, ProtoReader source)
	{
		string key = obj.Key;
		float value = obj.Value;
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 1)
			{
				if (field != 2)
				{
					source.SkipField();
				}
				else
				{
					value = source.ReadSingle();
				}
			}
			else
			{
				string text = source.ReadString();
				if (text != null)
				{
					key = text;
				}
			}
		}
		return new KeyValuePair<string, float>(key, value);
	}

	/// <summary>
	/// The int key is always written under field 1, so key 0 still appears. The Item is nested as a
	/// field-2 sub-message through Write(Item) only when non-null.
	/// </summary>
	private static void Write(KeyValuePair<int, Item> obj, ProtoWriter dest)
	{
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		ProtoWriter.WriteInt32(obj.Key, dest);
		Item value = obj.Value;
		if (value != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
			SubItemToken token = ProtoWriter.StartSubItem(value, dest);
			ProtoSerializer.Write(value, dest);
			ProtoWriter.EndSubItem(token, dest);
		}
	}

	/// <summary>
	/// Starts from the incoming pair, so an absent field 1 keeps its key and an absent field 2
	/// keeps its Item, which is null when called with a default pair.
	/// </summary>
	private static KeyValuePair<int, Item> Read(KeyValuePair<int, Item> obj, ProtoReader source)
	{
		int key = obj.Key;
		Item item = obj.Value;
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 1)
			{
				if (field != 2)
				{
					source.SkipField();
				}
				else
				{
					SubItemToken token = ProtoReader.StartSubItem(source);
					// Passing the current item means a repeated field 2 merges into the same Item.
					// The first occurrence, with item null, makes Read(Item) create one.
					Item readItem = ProtoSerializer.Read(item, source);
					ProtoReader.EndSubItem(token, source);
					if (readItem != null)
					{
						item = readItem;
					}
				}
			}
			else
			{
				key = source.ReadInt32();
			}
		}
		return new KeyValuePair<int, Item>(key, item);
	}

	/// <summary>
	/// Pair message for string-to-int dictionaries: the key is omitted when null, and the int value
	/// is always written as a varint under field 2.
	/// </summary>
	private static void Write(KeyValuePair<string, int> obj, ProtoWriter dest)
	{
		string key = obj.Key;
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(key, dest);
		}
		ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
		ProtoWriter.WriteInt32(obj.Value, dest);
	}

	/// <summary>
	/// Starts from the incoming pair, and a null string from the reader does not replace the
	/// current key.
	/// </summary>
	private static KeyValuePair<string, int> Read(KeyValuePair<string, int> obj, ProtoReader source)
	{
		string key = obj.Key;
		int value = obj.Value;
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 1)
			{
				if (field != 2)
				{
					source.SkipField();
				}
				else
				{
					value = source.ReadInt32();
				}
			}
			else
			{
				string text = source.ReadString();
				if (text != null)
				{
					key = text;
				}
			}
		}
		return new KeyValuePair<string, int>(key, value);
	}

	/// <summary>
	/// A null key or a null battle is omitted, so an entry with a null value reads back with a null
	/// value.
	/// </summary>
	private static void Write(KeyValuePair<string, PlayerData_Battle> obj, ProtoWriter dest)
	{
		string key = obj.Key;
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(key, dest);
		}
		PlayerData_Battle value = obj.Value;
		if (value != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
			SubItemToken token = ProtoWriter.StartSubItem(value, dest);
			ProtoSerializer.Write(value, dest);
			ProtoWriter.EndSubItem(token, dest);
		}
	}

	/// <summary>
	/// As in the int-to-Item reader, each field-2 sub-message is read into the current battle, so
	/// repeats merge into one instance and the first one creates it.
	/// </summary>
	private static KeyValuePair<string, PlayerData_Battle> Read(KeyValuePair<string, PlayerData_Battle> obj, ProtoReader source)
	{
		string key = obj.Key;
		PlayerData_Battle battle = obj.Value;
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 1)
			{
				if (field != 2)
				{
					source.SkipField();
				}
				else
				{
					SubItemToken token = ProtoReader.StartSubItem(source);
					PlayerData_Battle readBattle = ProtoSerializer.Read(battle, source);
					ProtoReader.EndSubItem(token, source);
					if (readBattle != null)
					{
						battle = readBattle;
					}
				}
			}
			else
			{
				string text = source.ReadString();
				if (text != null)
				{
					key = text;
				}
			}
		}
		return new KeyValuePair<string, PlayerData_Battle>(key, battle);
	}

	/// <summary>
	/// Either string is written only when non-null, so a pair with both null becomes an empty
	/// message.
	/// </summary>
	private static void Write(KeyValuePair<string, string> obj, ProtoWriter dest)
	{
		string key = obj.Key;
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(key, dest);
		}
		string value = obj.Value;
		if (value != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
			ProtoWriter.WriteString(value, dest);
		}
	}

	/// <summary>
	/// Each string keeps its starting value when its field is absent or reads as null; with a
	/// default pair both start as null.
	/// </summary>
	private static KeyValuePair<string, string> Read(KeyValuePair<string, string> obj, ProtoReader source)
	{
		string key = obj.Key;
		string value = obj.Value;
		int field;
		while ((field = source.ReadFieldHeader()) > 0)
		{
			if (field != 1)
			{
				if (field != 2)
				{
					source.SkipField();
				}
				else
				{
					string text = source.ReadString();
					if (text != null)
					{
						value = text;
					}
				}
			}
			else
			{
				string text = source.ReadString();
				if (text != null)
				{
					key = text;
				}
			}
		}
		return new KeyValuePair<string, string>(key, value);
	}
}
