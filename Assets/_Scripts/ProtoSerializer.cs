using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed class ProtoSerializer : TypeModel
{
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
		return Array.IndexOf<Type>(knownTypes, type);
	}

	protected override void Serialize(int key, object value, ProtoWriter dest)
	{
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
		object result = null;
		switch (key)
		{
		case 0:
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

	internal static object ReadRarity(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(Rarity), source);
		}
		return ProtoSerializer.Read((Rarity)value, source);
	}

	internal static object ReadStringSinglePair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, float>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, float>)value, source);
	}

	internal static object ReadIntItemPair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<int, Item>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<int, Item>)value, source);
	}

	internal static object ReadStringIntPair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, int>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, int>)value, source);
	}

	internal static object ReadStringBattlePair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, PlayerData_Battle>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, PlayerData_Battle>)value, source);
	}

	internal static object ReadStringStringPair(object value, ProtoReader source)
	{
		if (value == null)
		{
			return ProtoSerializer.Read(default(KeyValuePair<string, string>), source);
		}
		return ProtoSerializer.Read((KeyValuePair<string, string>)value, source);
	}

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
		float level = obj.level;
		ProtoWriter.WriteFieldHeader(104, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(level, dest);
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
		if (obj.affixes != null)
		{
			foreach (KeyValuePair<string, float> item in obj.affixes)
			{
				ProtoWriter.WriteFieldHeader(106, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
		float averageAffixRoll = obj.averageAffixRoll;
		ProtoWriter.WriteFieldHeader(107, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(averageAffixRoll, dest);
	}

	private static Item Read(Item obj, ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 101)
			{
				if (num != 102)
				{
					if (num != 103)
					{
						if (num != 104)
						{
							if (num != 105)
							{
								if (num != 106)
								{
									if (num != 107)
									{
										if (obj == null)
										{
											Item item = new Item();
											ProtoReader.NoteObject(item, source);
											obj = item;
										}
										source.SkipField();
									}
									else
									{
										if (obj == null)
										{
											Item item2 = new Item();
											ProtoReader.NoteObject(item2, source);
											obj = item2;
										}
										obj.averageAffixRoll = source.ReadSingle();
									}
								}
								else
								{
									if (obj == null)
									{
										Item item3 = new Item();
										ProtoReader.NoteObject(item3, source);
										obj = item3;
									}
									Dictionary<string, float> dictionary = obj.affixes;
									Dictionary<string, float> dictionary2 = dictionary;
									if (dictionary == null)
									{
										dictionary = new Dictionary<string, float>();
									}
									int fieldNumber = source.FieldNumber;
									do
									{
										ICollection<KeyValuePair<string, float>> values = dictionary;
										KeyValuePair<string, float> keyValuePair = default(KeyValuePair<string, float>);
										KeyValuePair<string, float> value = keyValuePair;
										keyValuePair = default(KeyValuePair<string, float>);
										SubItemToken token = ProtoReader.StartSubItem(source);
										KeyValuePair<string, float> item4 = ProtoSerializer.Read(value, source);
										ProtoReader.EndSubItem(token, source);
										values.Add(item4);
									}
									while (source.TryReadFieldHeader(fieldNumber));
									Dictionary<string, float> value2;
									if (dictionary2 != (value2 = dictionary))
									{
										obj.affixes = value2;
									}
								}
							}
							else
							{
								if (obj == null)
								{
									Item item5 = new Item();
									ProtoReader.NoteObject(item5, source);
									obj = item5;
								}
								int num2 = source.ReadInt32();
								Rarity value3 = default(Rarity);
								if (num2 != 0)
								{
									if (num2 != 1)
									{
										if (num2 != 2)
										{
											if (num2 != 3)
											{
												source.ThrowEnumException(typeof(Rarity), num2);
											}
											else
											{
												value3 = Rarity.Artifact;
											}
										}
										else
										{
											value3 = Rarity.Legendary;
										}
									}
									else
									{
										value3 = Rarity.Epic;
									}
								}
								else
								{
									value3 = Rarity.Magic;
								}
								obj.rarity = value3;
							}
						}
						else
						{
							if (obj == null)
							{
								Item item6 = new Item();
								ProtoReader.NoteObject(item6, source);
								obj = item6;
							}
							obj.level = source.ReadSingle();
						}
					}
					else
					{
						if (obj == null)
						{
							Item item7 = new Item();
							ProtoReader.NoteObject(item7, source);
							obj = item7;
						}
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
						Item item8 = new Item();
						ProtoReader.NoteObject(item8, source);
						obj = item8;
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
					Item item9 = new Item();
					ProtoReader.NoteObject(item9, source);
					obj = item9;
				}
				string name = source.ReadString();
				if (name != null)
				{
					obj.name = name;
				}
			}
		}
		if (obj == null)
		{
			Item item10 = new Item();
			ProtoReader.NoteObject(item10, source);
			obj = item10;
		}
		return obj;
	}

	private static void Write(PlayerData obj, ProtoWriter dest)
	{
		if (obj.GetType() != typeof(PlayerData))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(PlayerData), obj.GetType());
		}
		int maxLevelDefeated = obj.maxLevelDefeated;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		ProtoWriter.WriteInt32(maxLevelDefeated, dest);
		float goldCoins = obj.goldCoins;
		ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(goldCoins, dest);
		float musicVolume = obj.musicVolume;
		ProtoWriter.WriteFieldHeader(3, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(musicVolume, dest);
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
			foreach (KeyValuePair<int, Item> item2 in obj.inventory)
			{
				ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
				SubItemToken token2 = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item2, dest);
				ProtoWriter.EndSubItem(token2, dest);
			}
		}
		if (obj.magic != null)
		{
			foreach (KeyValuePair<string, int> item3 in obj.magic)
			{
				ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
				SubItemToken token3 = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item3, dest);
				ProtoWriter.EndSubItem(token3, dest);
			}
		}
		float fxVolume = obj.fxVolume;
		ProtoWriter.WriteFieldHeader(7, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(fxVolume, dest);
		if (obj.battles != null)
		{
			foreach (KeyValuePair<string, PlayerData_Battle> item4 in obj.battles)
			{
				ProtoWriter.WriteFieldHeader(10, WireType.String, dest);
				SubItemToken token4 = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item4, dest);
				ProtoWriter.EndSubItem(token4, dest);
			}
		}
		if (obj.stats != null)
		{
			foreach (KeyValuePair<string, float> item5 in obj.stats)
			{
				ProtoWriter.WriteFieldHeader(11, WireType.String, dest);
				SubItemToken token5 = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item5, dest);
				ProtoWriter.EndSubItem(token5, dest);
			}
		}
		if (obj.tags != null)
		{
			foreach (KeyValuePair<string, string> item6 in obj.tags)
			{
				ProtoWriter.WriteFieldHeader(12, WireType.String, dest);
				SubItemToken token6 = ProtoWriter.StartSubItem(null, dest);
				ProtoSerializer.Write(item6, dest);
				ProtoWriter.EndSubItem(token6, dest);
			}
		}
		DateTime lastRestockTime = obj.lastRestockTime;
		ProtoWriter.WriteFieldHeader(20, WireType.String, dest);
		BclHelpers.WriteDateTime(lastRestockTime, dest);
		float lastRestockRelevantLevel = obj.lastRestockRelevantLevel;
		ProtoWriter.WriteFieldHeader(21, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(lastRestockRelevantLevel, dest);
	}

	private static PlayerData Read(PlayerData obj, ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				if (num != 2)
				{
					if (num != 3)
					{
						if (num != 4)
						{
							if (num != 5)
							{
								if (num != 6)
								{
									if (num != 7)
									{
										if (num != 10)
										{
											if (num != 11)
											{
												if (num != 12)
												{
													if (num != 20)
													{
														if (num != 21)
														{
															if (obj == null)
															{
																PlayerData playerData = new PlayerData();
																ProtoReader.NoteObject(playerData, source);
																obj = playerData;
															}
															source.SkipField();
														}
														else
														{
															if (obj == null)
															{
																PlayerData playerData2 = new PlayerData();
																ProtoReader.NoteObject(playerData2, source);
																obj = playerData2;
															}
															obj.lastRestockRelevantLevel = source.ReadSingle();
														}
													}
													else
													{
														if (obj == null)
														{
															PlayerData playerData3 = new PlayerData();
															ProtoReader.NoteObject(playerData3, source);
															obj = playerData3;
														}
														obj.lastRestockTime = BclHelpers.ReadDateTime(source);
													}
												}
												else
												{
													if (obj == null)
													{
														PlayerData playerData4 = new PlayerData();
														ProtoReader.NoteObject(playerData4, source);
														obj = playerData4;
													}
													PlayerData playerData5 = obj;
													Dictionary<string, string> dictionary = playerData5.tags;
													Dictionary<string, string> dictionary2 = dictionary;
													if (dictionary == null)
													{
														dictionary = new Dictionary<string, string>();
													}
													int fieldNumber = source.FieldNumber;
													do
													{
														ICollection<KeyValuePair<string, string>> values = dictionary;
														KeyValuePair<string, string> keyValuePair = default(KeyValuePair<string, string>);
														KeyValuePair<string, string> value = keyValuePair;
														keyValuePair = default(KeyValuePair<string, string>);
														SubItemToken token = ProtoReader.StartSubItem(source);
														KeyValuePair<string, string> item = ProtoSerializer.Read(value, source);
														ProtoReader.EndSubItem(token, source);
														values.Add(item);
													}
													while (source.TryReadFieldHeader(fieldNumber));
													Dictionary<string, string> value2;
													if (dictionary2 != (value2 = dictionary))
													{
														playerData5.tags = value2;
													}
												}
											}
											else
											{
												if (obj == null)
												{
													PlayerData playerData6 = new PlayerData();
													ProtoReader.NoteObject(playerData6, source);
													obj = playerData6;
												}
												PlayerData playerData7 = obj;
												Dictionary<string, float> dictionary3 = playerData7.stats;
												Dictionary<string, float> dictionary4 = dictionary3;
												if (dictionary3 == null)
												{
													dictionary3 = new Dictionary<string, float>();
												}
												int fieldNumber2 = source.FieldNumber;
												do
												{
													ICollection<KeyValuePair<string, float>> values2 = dictionary3;
													KeyValuePair<string, float> keyValuePair = default(KeyValuePair<string, float>);
													KeyValuePair<string, float> value3 = keyValuePair;
													keyValuePair = default(KeyValuePair<string, float>);
													SubItemToken token2 = ProtoReader.StartSubItem(source);
													KeyValuePair<string, float> item2 = ProtoSerializer.Read(value3, source);
													ProtoReader.EndSubItem(token2, source);
													values2.Add(item2);
												}
												while (source.TryReadFieldHeader(fieldNumber2));
												Dictionary<string, float> value4;
												if (dictionary4 != (value4 = dictionary3))
												{
													playerData7.stats = value4;
												}
											}
										}
										else
										{
											if (obj == null)
											{
												PlayerData playerData8 = new PlayerData();
												ProtoReader.NoteObject(playerData8, source);
												obj = playerData8;
											}
											PlayerData playerData9 = obj;
											Dictionary<string, PlayerData_Battle> dictionary5 = playerData9.battles;
											Dictionary<string, PlayerData_Battle> dictionary6 = dictionary5;
											if (dictionary5 == null)
											{
												dictionary5 = new Dictionary<string, PlayerData_Battle>();
											}
											int fieldNumber3 = source.FieldNumber;
											do
											{
												ICollection<KeyValuePair<string, PlayerData_Battle>> values3 = dictionary5;
												KeyValuePair<string, PlayerData_Battle> keyValuePair = default(KeyValuePair<string, PlayerData_Battle>);
												KeyValuePair<string, PlayerData_Battle> value5 = keyValuePair;
												keyValuePair = default(KeyValuePair<string, PlayerData_Battle>);
												SubItemToken token3 = ProtoReader.StartSubItem(source);
												KeyValuePair<string, PlayerData_Battle> item3 = ProtoSerializer.Read(value5, source);
												ProtoReader.EndSubItem(token3, source);
												values3.Add(item3);
											}
											while (source.TryReadFieldHeader(fieldNumber3));
											Dictionary<string, PlayerData_Battle> value6;
											if (dictionary6 != (value6 = dictionary5))
											{
												playerData9.battles = value6;
											}
										}
									}
									else
									{
										if (obj == null)
										{
											PlayerData playerData10 = new PlayerData();
											ProtoReader.NoteObject(playerData10, source);
											obj = playerData10;
										}
										obj.fxVolume = source.ReadSingle();
									}
								}
								else
								{
									if (obj == null)
									{
										PlayerData playerData11 = new PlayerData();
										ProtoReader.NoteObject(playerData11, source);
										obj = playerData11;
									}
									PlayerData playerData12 = obj;
									Dictionary<string, int> dictionary7 = playerData12.magic;
									Dictionary<string, int> dictionary8 = dictionary7;
									if (dictionary7 == null)
									{
										dictionary7 = new Dictionary<string, int>();
									}
									int fieldNumber4 = source.FieldNumber;
									do
									{
										ICollection<KeyValuePair<string, int>> values4 = dictionary7;
										KeyValuePair<string, int> keyValuePair = default(KeyValuePair<string, int>);
										KeyValuePair<string, int> value7 = keyValuePair;
										keyValuePair = default(KeyValuePair<string, int>);
										SubItemToken token4 = ProtoReader.StartSubItem(source);
										KeyValuePair<string, int> item4 = ProtoSerializer.Read(value7, source);
										ProtoReader.EndSubItem(token4, source);
										values4.Add(item4);
									}
									while (source.TryReadFieldHeader(fieldNumber4));
									Dictionary<string, int> value8;
									if (dictionary8 != (value8 = dictionary7))
									{
										playerData12.magic = value8;
									}
								}
							}
							else
							{
								if (obj == null)
								{
									PlayerData playerData13 = new PlayerData();
									ProtoReader.NoteObject(playerData13, source);
									obj = playerData13;
								}
								PlayerData playerData14 = obj;
								Dictionary<int, Item> dictionary9 = playerData14.inventory;
								Dictionary<int, Item> dictionary10 = dictionary9;
								if (dictionary9 == null)
								{
									dictionary9 = new Dictionary<int, Item>();
								}
								int fieldNumber5 = source.FieldNumber;
								do
								{
									ICollection<KeyValuePair<int, Item>> values5 = dictionary9;
									KeyValuePair<int, Item> keyValuePair = default(KeyValuePair<int, Item>);
									KeyValuePair<int, Item> value9 = keyValuePair;
									keyValuePair = default(KeyValuePair<int, Item>);
									SubItemToken token5 = ProtoReader.StartSubItem(source);
									KeyValuePair<int, Item> item5 = ProtoSerializer.Read(value9, source);
									ProtoReader.EndSubItem(token5, source);
									values5.Add(item5);
								}
								while (source.TryReadFieldHeader(fieldNumber5));
								Dictionary<int, Item> value10;
								if (dictionary10 != (value10 = dictionary9))
								{
									playerData14.inventory = value10;
								}
							}
						}
						else
						{
							if (obj == null)
							{
								PlayerData playerData15 = new PlayerData();
								ProtoReader.NoteObject(playerData15, source);
								obj = playerData15;
							}
							PlayerData playerData16 = obj;
							Dictionary<string, float> dictionary11 = playerData16.upgradeLevels;
							Dictionary<string, float> dictionary12 = dictionary11;
							if (dictionary11 == null)
							{
								dictionary11 = new Dictionary<string, float>();
							}
							int fieldNumber6 = source.FieldNumber;
							do
							{
								ICollection<KeyValuePair<string, float>> values6 = dictionary11;
								KeyValuePair<string, float> keyValuePair = default(KeyValuePair<string, float>);
								KeyValuePair<string, float> value11 = keyValuePair;
								keyValuePair = default(KeyValuePair<string, float>);
								SubItemToken token6 = ProtoReader.StartSubItem(source);
								KeyValuePair<string, float> item6 = ProtoSerializer.Read(value11, source);
								ProtoReader.EndSubItem(token6, source);
								values6.Add(item6);
							}
							while (source.TryReadFieldHeader(fieldNumber6));
							Dictionary<string, float> value12;
							if (dictionary12 != (value12 = dictionary11))
							{
								playerData16.upgradeLevels = value12;
							}
						}
					}
					else
					{
						if (obj == null)
						{
							PlayerData playerData17 = new PlayerData();
							ProtoReader.NoteObject(playerData17, source);
							obj = playerData17;
						}
						obj.musicVolume = source.ReadSingle();
					}
				}
				else
				{
					if (obj == null)
					{
						PlayerData playerData18 = new PlayerData();
						ProtoReader.NoteObject(playerData18, source);
						obj = playerData18;
					}
					obj.goldCoins = source.ReadSingle();
				}
			}
			else
			{
				if (obj == null)
				{
					PlayerData playerData19 = new PlayerData();
					ProtoReader.NoteObject(playerData19, source);
					obj = playerData19;
				}
				obj.maxLevelDefeated = source.ReadInt32();
			}
		}
		if (obj == null)
		{
			PlayerData playerData20 = new PlayerData();
			ProtoReader.NoteObject(playerData20, source);
			obj = playerData20;
		}
		return obj;
	}

	private static void Write(PlayerData_Battle obj, ProtoWriter dest)
	{
		if (obj.GetType() != typeof(PlayerData_Battle))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(PlayerData_Battle), obj.GetType());
		}
		bool completed = obj.completed;
		ProtoWriter.WriteFieldHeader(201, WireType.Variant, dest);
		ProtoWriter.WriteBoolean(completed, dest);
		float score = obj.score;
		ProtoWriter.WriteFieldHeader(202, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(score, dest);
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
		bool completedHardcore = obj.completedHardcore;
		ProtoWriter.WriteFieldHeader(204, WireType.Variant, dest);
		ProtoWriter.WriteBoolean(completedHardcore, dest);
	}

	private static PlayerData_Battle Read(PlayerData_Battle obj, ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 201)
			{
				if (num != 202)
				{
					if (num != 203)
					{
						if (num != 204)
						{
							if (obj == null)
							{
								PlayerData_Battle playerData_Battle = new PlayerData_Battle();
								ProtoReader.NoteObject(playerData_Battle, source);
								obj = playerData_Battle;
							}
							source.SkipField();
						}
						else
						{
							if (obj == null)
							{
								PlayerData_Battle playerData_Battle2 = new PlayerData_Battle();
								ProtoReader.NoteObject(playerData_Battle2, source);
								obj = playerData_Battle2;
							}
							obj.completedHardcore = source.ReadBoolean();
						}
					}
					else
					{
						if (obj == null)
						{
							PlayerData_Battle playerData_Battle3 = new PlayerData_Battle();
							ProtoReader.NoteObject(playerData_Battle3, source);
							obj = playerData_Battle3;
						}
						PlayerData_Battle playerData_Battle4 = obj;
						Dictionary<string, float> dictionary = playerData_Battle4.stats;
						Dictionary<string, float> dictionary2 = dictionary;
						if (dictionary == null)
						{
							dictionary = new Dictionary<string, float>();
						}
						int fieldNumber = source.FieldNumber;
						do
						{
							ICollection<KeyValuePair<string, float>> values = dictionary;
							KeyValuePair<string, float> keyValuePair = default(KeyValuePair<string, float>);
							KeyValuePair<string, float> value = keyValuePair;
							keyValuePair = default(KeyValuePair<string, float>);
							SubItemToken token = ProtoReader.StartSubItem(source);
							KeyValuePair<string, float> item = ProtoSerializer.Read(value, source);
							ProtoReader.EndSubItem(token, source);
							values.Add(item);
						}
						while (source.TryReadFieldHeader(fieldNumber));
						Dictionary<string, float> value2;
						if (dictionary2 != (value2 = dictionary))
						{
							playerData_Battle4.stats = value2;
						}
					}
				}
				else
				{
					if (obj == null)
					{
						PlayerData_Battle playerData_Battle5 = new PlayerData_Battle();
						ProtoReader.NoteObject(playerData_Battle5, source);
						obj = playerData_Battle5;
					}
					obj.score = source.ReadSingle();
				}
			}
			else
			{
				if (obj == null)
				{
					PlayerData_Battle playerData_Battle6 = new PlayerData_Battle();
					ProtoReader.NoteObject(playerData_Battle6, source);
					obj = playerData_Battle6;
				}
				obj.completed = source.ReadBoolean();
			}
		}
		if (obj == null)
		{
			PlayerData_Battle playerData_Battle7 = new PlayerData_Battle();
			ProtoReader.NoteObject(playerData_Battle7, source);
			obj = playerData_Battle7;
		}
		return obj;
	}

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

	private static Rarity Read(Rarity obj, ProtoReader source)
	{
		int num = source.ReadInt32();
		Rarity result = default(Rarity);
		switch (num)
		{
		case 0:
			result = Rarity.Magic;
			return result;
		case 1:
			result = Rarity.Epic;
			return result;
		case 2:
			result = Rarity.Legendary;
			return result;
		case 3:
			result = Rarity.Artifact;
			return result;
		}
		source.ThrowEnumException(typeof(Rarity), num);
		return result;
	}

	private static void Write(KeyValuePair<string, float> obj, ProtoWriter dest)
	{
		string key = obj.Key;
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(key, dest);
		}
		float value = obj.Value;
		ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, dest);
		ProtoWriter.WriteSingle(value, dest);
	}

	private static KeyValuePair<string, float> Read(KeyValuePair<string, float> obj, ProtoReader source)
	{
		string key = obj.Key;
		float value = obj.Value;
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				if (num != 2)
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
		obj = new KeyValuePair<string, float>(key, value);
		return obj;
	}

	private static void Write(KeyValuePair<int, Item> obj, ProtoWriter dest)
	{
		int key = obj.Key;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		ProtoWriter.WriteInt32(key, dest);
		Item value = obj.Value;
		if (value != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
			SubItemToken token = ProtoWriter.StartSubItem(value, dest);
			ProtoSerializer.Write(value, dest);
			ProtoWriter.EndSubItem(token, dest);
		}
	}

	private static KeyValuePair<int, Item> Read(KeyValuePair<int, Item> obj, ProtoReader source)
	{
		int key = obj.Key;
		Item item = obj.Value;
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				if (num != 2)
				{
					source.SkipField();
				}
				else
				{
					Item value = item;
					SubItemToken token = ProtoReader.StartSubItem(source);
					Item item2 = ProtoSerializer.Read(value, source);
					ProtoReader.EndSubItem(token, source);
					if (item2 != null)
					{
						item = item2;
					}
				}
			}
			else
			{
				key = source.ReadInt32();
			}
		}
		obj = new KeyValuePair<int, Item>(key, item);
		return obj;
	}

	private static void Write(KeyValuePair<string, int> obj, ProtoWriter dest)
	{
		string key = obj.Key;
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(key, dest);
		}
		int value = obj.Value;
		ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
		ProtoWriter.WriteInt32(value, dest);
	}

	private static KeyValuePair<string, int> Read(KeyValuePair<string, int> obj, ProtoReader source)
	{
		string key = obj.Key;
		int value = obj.Value;
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				if (num != 2)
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
		obj = new KeyValuePair<string, int>(key, value);
		return obj;
	}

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

	private static KeyValuePair<string, PlayerData_Battle> Read(KeyValuePair<string, PlayerData_Battle> obj, ProtoReader source)
	{
		string key = obj.Key;
		PlayerData_Battle playerData_Battle = obj.Value;
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				if (num != 2)
				{
					source.SkipField();
				}
				else
				{
					PlayerData_Battle value = playerData_Battle;
					SubItemToken token = ProtoReader.StartSubItem(source);
					PlayerData_Battle playerData_Battle2 = ProtoSerializer.Read(value, source);
					ProtoReader.EndSubItem(token, source);
					if (playerData_Battle2 != null)
					{
						playerData_Battle = playerData_Battle2;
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
		obj = new KeyValuePair<string, PlayerData_Battle>(key, playerData_Battle);
		return obj;
	}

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

	private static KeyValuePair<string, string> Read(KeyValuePair<string, string> obj, ProtoReader source)
	{
		string key = obj.Key;
		string value = obj.Value;
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				if (num != 2)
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
				string text2 = source.ReadString();
				if (text2 != null)
				{
					key = text2;
				}
			}
		}
		obj = new KeyValuePair<string, string>(key, value);
		return obj;
	}
}
