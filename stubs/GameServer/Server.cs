// Stand-in for the game's server: answers BackendAPI's calls from catalogue.json and per-device data kept in memory, plus IP/region lookups and blank map tiles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PersistentDataStructures;

namespace GameServer {
	/// <summary>
	/// Listens on 127.0.0.1 only. Start(0) picks a free port (for tests); Dispose stops it.
	/// </summary>
	public sealed class Server : IDisposable {
		class Device {
			public string id;
			public UserInfo info;
			public UserCurrencies money;
			public List<OwnedMonster> monsters = new List<OwnedMonster>();
			public List<DiscoveredMonster> discovered = new List<DiscoveredMonster>();
			public List<OwnedItem<ItemIngredient>> ingredients = new List<OwnedItem<ItemIngredient>>();
			public List<OwnedItem<ItemCookie>> cookies = new List<OwnedItem<ItemCookie>>();
			public List<OwnedItem<ItemDrink>> drinks = new List<OwnedItem<ItemDrink>>();
			public UserChallenges challenges = new UserChallenges();
			public Dictionary<int, int> offersBought = new Dictionary<int, int>();
			public long stamp;
		}

		static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
		static byte[] _tile;

		readonly HttpListener _listener = new HttpListener();
		readonly JObject _cat;
		readonly object _lock = new object();
		readonly Dictionary<string, Device> _devices = new Dictionary<string, Device>();
		readonly HashSet<string> _usedReceipts = new HashSet<string>();
		readonly Random _random = new Random();

		public int port { get; private set; }
		public string url { get { return "http://127.0.0.1:" + port + "/"; } }

		Server(int port, string cataloguePath) {
			_cat = JObject.Parse(File.ReadAllText(cataloguePath ?? Path.Combine(AppContext.BaseDirectory, "catalogue.json")));
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			this.port = port;
			_listener.Prefixes.Add(url);
		}

		public static Server Start(int port, string cataloguePath = null) {
			Server server = new Server(port, cataloguePath);
			server._listener.Start();
			Task.Run(server.Loop);
			return server;
		}

		public void Dispose() {
			if (_listener.IsListening) _listener.Stop();
			_listener.Close();
		}

		async Task Loop() {
			while (_listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await _listener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context) {
			HttpListenerResponse response = context.Response;
			try {
				string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
				byte[] body;
				string type = "application/json";
				if (context.Request.HttpMethod == "POST") {
					string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					body = Encoding.UTF8.GetBytes(Call(path[0], JObject.Parse(text)).ToString(Formatting.None));
				} else if (path[0] == "ping") {
					body = Encoding.UTF8.GetBytes("ok");
					type = "text/plain";
				} else if (path[0] == "ip") {
					body = Encoding.UTF8.GetBytes(context.Request.RemoteEndPoint.Address.ToString());
					type = "text/plain";
				} else if ((path[0] == "geoip" || path[0] == "ipinfo") && path.Length == 2) {
					// Any address gets an empty country in this stub, whereas a real IP
					// geolocation lookup reports the country of the address it is asked about.
					body = Encoding.UTF8.GetBytes(new JObject { ["ip"] = path[1], [path[0] == "geoip" ? "country_code" : "country"] = "" }.ToString(Formatting.None));
				} else if (path[0] == "tiles" && path.Length == 4 && path[3].EndsWith(".png")) {
					// Every tile, at any zoom and coordinate, is the same transparent image here,
					// whereas a real map tile server returns the map imagery for the requested
					// tile.
					body = BlankTile();
					type = "image/png";
				} else {
					throw new KeyNotFoundException("no such path");
				}
				response.ContentType = type;
				response.OutputStream.Write(body, 0, body.Length);
			} catch (Exception e) {
				response.StatusCode = e is KeyNotFoundException ? 404 : e is UnauthorizedAccessException ? 403 : 400;
				byte[] error = Encoding.UTF8.GetBytes(e.Message);
				response.OutputStream.Write(error, 0, error.Length);
			}
			response.Close();
		}

		/// <summary>
		/// Checks the request's hash as Request&lt;T&gt;.ToString makes it, finds the device and runs the call.
		/// </summary>
		JObject Call(string name, JObject request) {
			switch (name) {
				case "GetGeneralData": return Handle<GeneralDataRequest>(request, GetGeneralData, false);
				case "GetUserData": return Handle<Empty>(request, (p, d) => UserData(d));
				case "AddUserCurrencies": return Handle<UserCurrencies>(request, AddUserCurrencies);
				case "RemoveUserOwnedMonster": return Handle<BuyItem>(request, (p, d) => new SimpleResponse(d.monsters.RemoveAll(m => m.monsterId == p.id) > 0 ? "ok" : "not owned"));
				case "BuyItem": return Handle<BuyItem>(request, BuyItem);
				case "AddUserDiscoveredMonster": return Handle<BuyItem>(request, (p, d) => new SimpleResponse(Discover(d, p.id) ? "ok" : "already discovered"));
				case "UpdateUserOwnedMonster": return Handle<OwnedMonsterUpdate>(request, UpdateUserOwnedMonster);
				case "GetOpponentMonster": return Handle<BuyItem>(request, GetOpponentMonster);
				case "SetRated": return Handle<BuyItem>(request, SetRated);
				case "AddSlots": return Handle<BuyItem>(request, AddSlots);
				case "UpdateUserData": return Handle<UserInfoUpdate>(request, UpdateUserData);
				case "UpdateUserChallenges": return Handle<UserChallenges>(request, UpdateUserChallenges);
				case "ValidateIAP": return Handle<IAPValidationData>(request, ValidateIAP);
				case "UseItem": return Handle<BuyItem>(request, UseItem);
				case "AddUserItems": return Handle<List<BuyItem>>(request, AddUserItems);
			}
			throw new KeyNotFoundException("no such call: " + name);
		}

		JObject Handle<T>(JObject request, Func<T, Device, object> call, bool userData = true) {
			T payload = request["theObject"].ToObject<T>(json);
			string deviceId = (string)request["deviceId"];
			string signed = deviceId + "," + (int?)request["clientVersion"] + "," + (string)request["clientPlatform"] + "," + (long?)request["timestamp"] + "," + payload + "," + (bool?)request["genuine"] + "," + (string)request["sandbox"];
			if (RequestResponse<T>.Hash(signed) != (string)request["hash"]) {
				throw new UnauthorizedAccessException("bad hash");
			}
			lock (_lock) {
				if (string.IsNullOrEmpty(deviceId) && userData) throw new ArgumentException("no device id");
				// A device first appears with its first own call; before that it only reads the catalogue.
				Device device = string.IsNullOrEmpty(deviceId) ? null : FindDevice(deviceId);
				object answer = call(payload, device);
				if (userData && (answer is CurrenciesWithMessage || answer is SimpleResponse) && Message(answer) == "ok") {
					device.stamp = Math.Max(device.stamp + 1, DateTime.UtcNow.Ticks);
				}
				JToken theObject = answer as JToken ?? JToken.FromObject(answer, json);
				object typed = answer is JToken ? ((JToken)answer).ToObject<GeneralDataResponse>(json) : answer;
				dynamic envelope = Activator.CreateInstance(typeof(Response<>).MakeGenericType(typed.GetType()), typed, userData ? device.stamp : -1L);
				return new JObject { ["theObject"] = theObject, ["timestamp"] = (long)envelope.timestamp, ["hash"] = (string)envelope.hash, ["prevUpdateTimestamp"] = (long)envelope.prevUpdateTimestamp };
			}
		}

		static string Message(object answer) {
			return answer is CurrenciesWithMessage ? ((CurrenciesWithMessage)answer).message : ((SimpleResponse)answer).message;
		}

		Device FindDevice(string deviceId) {
			Device device;
			if (_devices.TryGetValue(deviceId, out device)) return device;
			device = new Device { id = deviceId, stamp = DateTime.UtcNow.Ticks };
			device.info = new UserInfo(deviceId);
			device.money = new UserCurrencies(deviceId);
			device.challenges.deviceId = deviceId;
			return _devices[deviceId] = device;
		}

		JObject Find(string list, int id) {
			return _cat[list].Children<JObject>().FirstOrDefault(o => (int)o["id"] == id);
		}

		CurrenciesWithMessage Money(Device d, string message) {
			return new CurrenciesWithMessage(d.money.currency1, d.money.currency2, message);
		}

		/// <summary>
		/// Takes the price, or answers which currency is short.
		/// </summary>
		static string Pay(Device d, int currency1, int currency2) {
			if (d.money.currency2 < currency2) return "not enough hard";
			if (d.money.currency1 < currency1) return "not enough";
			d.money.currency1 -= currency1;
			d.money.currency2 -= currency2;
			return "ok";
		}

		object GetGeneralData(GeneralDataRequest r, Device d) {
			int version = (int)_cat["version"];
			Func<string, int, JObject> part = (list, clientVersion) => clientVersion == version
				? new JObject { ["version"] = 0, ["items"] = new JArray() }
				: new JObject { ["version"] = version, ["items"] = _cat[list].DeepClone() };
			JObject storeOffers = part("storeOffers", r.storeOffersVersion);
			foreach (JObject offer in storeOffers["items"].SelectMany(list => list["items"]).Cast<JObject>()) {
				offer["getStoreGoods"] = GoodsString((JObject)offer["getStoreGoods"]);
				offer["forStoreGoods"] = GoodsString((JObject)offer["forStoreGoods"]);
			}
			bool sendChallenges = r.challengesVersion != version;
			return new JObject {
				["monstersInfo"] = part("monsters", r.monstersVersion),
				["abilitiesInfo"] = part("abilities", r.abilitiesVersion),
				["otherItemsInfo"] = part("otherItems", r.otherItemsVersion),
				["itemIngredientsInfo"] = part("ingredients", r.itemsVersion),
				["itemCookiesInfo"] = part("cookies", r.itemsVersion),
				["itemDrinksInfo"] = part("drinks", r.itemsVersion),
				["recipesInfo"] = part("recipes", r.recipesVersion),
				["storeOffersInfo"] = storeOffers,
				["cookieSlotPrices"] = _cat["cookieSlotPrices"],
				["drinkSlotPrices"] = _cat["drinkSlotPrices"],
				["challengesVersion"] = sendChallenges ? version : 0,
				["challengesJSON"] = sendChallenges ? new JArray(_cat["challenges"].Select(c => new JObject { ["type"] = "PersistentDataStructures." + c["type"], ["info"] = c["info"].ToString(Formatting.None) })).ToString(Formatting.None) : null,
				["defencePointImpact"] = _cat["defencePointImpact"],
				["attackPointImpact"] = _cat["attackPointImpact"],
				["luckPointImpact"] = _cat["luckPointImpact"],
				["minClientVersion"] = _cat["minClientVersion"],
				["t"] = DateTime.UtcNow.Ticks,
				["userDataUpToDate"] = d != null && r.prevUserDataUpdateTimestamp == d.stamp,
			};
		}

		/// <summary>
		/// Catalogue goods {"type": "StoreGoodsCurrency1", "amount": 500} in the client's typed-string form.
		/// </summary>
		static string GoodsString(JObject goods) {
			if (goods == null) return string.Empty;
			JObject info = (JObject)goods.DeepClone();
			info.Remove("type");
			return new JObject { ["type"] = "PersistentDataStructures." + goods["type"], ["info"] = info.ToString(Formatting.None) }.ToString(Formatting.None);
		}

		UserDataResponse UserData(Device d) {
			return new UserDataResponse { userInfo = d.info, userCurrencies = d.money, userDiscoveredMonsters = d.discovered, userOwnedMonsters = d.monsters,
				userOwnedItemIngredients = d.ingredients, userOwnedItemCookies = d.cookies, userOwnedItemDrinks = d.drinks, userChallenges = d.challenges };
		}

		object AddUserCurrencies(UserCurrencies add, Device d) {
			if (d.money.currency1 + add.currency1 < 0) return Money(d, "not enough");
			if (d.money.currency2 + add.currency2 < 0) return Money(d, "not enough hard");
			d.money.currency1 += add.currency1;
			d.money.currency2 += add.currency2;
			return Money(d, "ok");
		}

		bool Discover(Device d, int monsterId) {
			if (Find("monsters", monsterId) == null || d.discovered.Any(m => m.monsterId == monsterId)) return false;
			d.discovered.Add(new DiscoveredMonster { monsterId = monsterId });
			return true;
		}

		/// <summary>
		/// Types: monster (hire, paramStr = its name), other (e.g. a map scan), offer (store offer
		/// paid in game currency), recipe (crafting), slot (two box slots, id = ItemBoxType).
		/// </summary>
		object BuyItem(BuyItem b, Device d) {
			switch (b.type) {
				case "monster": {
					JObject monster = Find("monsters", b.id);
					if (monster == null) return Money(d, "unknown");
					if (d.monsters.Any(m => m.monsterId == b.id)) return Money(d, "already owned");
					if (d.monsters.Count >= d.info.monsterSlots) return Money(d, "no slots");
					string paid = Pay(d, (int)monster["priceCurrency1"], (int)monster["priceCurrency2"]);
					if (paid == "ok") d.monsters.Add(new OwnedMonster(d.id) { monsterId = b.id, displayName = b.paramStr ?? (string)monster["name"] });
					return Money(d, paid);
				}
				case "other": {
					JObject other = Find("otherItems", b.id);
					return other == null ? Money(d, "unknown") : Money(d, Pay(d, (int)other["priceCurrency1"] * b.quantity, (int)other["priceCurrency2"] * b.quantity));
				}
				case "offer": {
					JObject offer = _cat["storeOffers"].SelectMany(list => list["items"]).Cast<JObject>().FirstOrDefault(o => (int)o["id"] == b.id);
					if (offer == null) return Money(d, "unknown");
					string price = (string)offer["forStoreGoods"]["type"];
					if (price != "StoreGoodsCurrency1" && price != "StoreGoodsCurrency2") return Money(d, "needs purchase");
					if (!CanBuyAgain(d, offer)) return Money(d, "max purchases");
					int amount = (int)offer["forStoreGoods"]["amount"];
					string paid = Pay(d, price == "StoreGoodsCurrency1" ? amount : 0, price == "StoreGoodsCurrency2" ? amount : 0);
					if (paid == "ok") Grant(d, offer);
					return Money(d, paid);
				}
				case "recipe":
					return Money(d, Craft(d, Find("recipes", b.id)));
				case "slot": {
					bool cookieBox = b.id == (int)ItemBoxType.CookieBox;
					JArray prices = (JArray)_cat[cookieBox ? "cookieSlotPrices" : "drinkSlotPrices"];
					int slots = cookieBox ? d.info.cookieSlots : d.info.drinkSlots;
					if (slots / 2 >= prices.Count || slots >= (int)_cat["maxBoxSlots"]) return Money(d, "no slots");
					string paid = Pay(d, (int)prices[slots / 2]["currency1"], (int)prices[slots / 2]["currency2"]);
					if (paid == "ok") {
						if (cookieBox) d.info.cookieSlots += 2; else d.info.drinkSlots += 2;
					}
					return Money(d, paid);
				}
			}
			return Money(d, "unknown");
		}

		bool CanBuyAgain(Device d, JObject offer) {
			int bought, max = (int)offer["maxPurchases"];
			d.offersBought.TryGetValue((int)offer["id"], out bought);
			return max <= 0 || bought < max;
		}

		void Grant(Device d, JObject offer) {
			int id = (int)offer["id"], bought;
			d.offersBought.TryGetValue(id, out bought);
			d.offersBought[id] = bought + 1;
			JToken goods = offer["getStoreGoods"];
			int amount = (int)goods["amount"];
			switch ((string)goods["type"]) {
				case "StoreGoodsCurrency1": d.money.currency1 += amount; break;
				case "StoreGoodsCurrency2": d.money.currency2 += amount; break;
				case "StoreGoodsMonsterSlot": d.info.monsterSlots += amount; break;
			}
		}

		/// <summary>
		/// Missing ingredients are bought in the recipe's currency; a new cookie or drink needs a free box slot.
		/// </summary>
		string Craft(Device d, JObject recipe) {
			if (recipe == null) return "unknown";
			if ((int)recipe["availableFromLevel"] > d.info.maxMonsterLevel) return "not available";
			double cost = 0;
			for (int i = 1; i <= 3; i++) {
				if ((int)recipe["from" + i + "_id"] < 0) continue;
				JObject item = Find(ItemList((ItemType)(int)recipe["from" + i + "_type"]), (int)recipe["from" + i + "_id"]);
				int missing = Math.Max(0, (int)recipe["from" + i + "_count"] - Count(d, (ItemType)(int)recipe["from" + i + "_type"], (int)recipe["from" + i + "_id"]));
				cost += missing * (double)item[(int)recipe["buyForCurrency"] == 1 ? "priceCurrency1" : "priceCurrency2"];
			}
			ItemType toType = (ItemType)(int)recipe["to_type"];
			int toId = (int)recipe["to_id"];
			if (toType != ItemType.Ingredient && Count(d, toType, toId) == 0
				&& (toType == ItemType.Cookie ? d.cookies.Count(c => c.count > 0) >= d.info.cookieSlots : d.drinks.Count(c => c.count > 0) >= d.info.drinkSlots)) {
				return "no slots";
			}
			int price = (int)Math.Ceiling(cost);
			string paid = Pay(d, (int)recipe["buyForCurrency"] == 1 ? price : 0, (int)recipe["buyForCurrency"] == 1 ? 0 : price);
			if (paid != "ok") return paid;
			for (int i = 1; i <= 3; i++) {
				if ((int)recipe["from" + i + "_id"] < 0) continue;
				ItemType type = (ItemType)(int)recipe["from" + i + "_type"];
				int id = (int)recipe["from" + i + "_id"];
				AddItem(d, type, id, -Math.Min((int)recipe["from" + i + "_count"], Count(d, type, id)));
			}
			AddItem(d, toType, toId, 1);
			return "ok";
		}

		static string ItemList(ItemType type) {
			return type == ItemType.Ingredient ? "ingredients" : type == ItemType.Cookie ? "cookies" : "drinks";
		}

		static ItemType ItemTypeOf(string name) {
			return name == "ingredient" ? ItemType.Ingredient : name == "cookie" ? ItemType.Cookie : name == "drink" ? ItemType.Drink : 0;
		}

		static int Count(Device d, ItemType type, int id) {
			OwnedItem<ItemIngredient> i = type == ItemType.Ingredient ? d.ingredients.FirstOrDefault(o => o.itemId == id) : null;
			OwnedItem<ItemCookie> c = type == ItemType.Cookie ? d.cookies.FirstOrDefault(o => o.itemId == id) : null;
			OwnedItem<ItemDrink> k = type == ItemType.Drink ? d.drinks.FirstOrDefault(o => o.itemId == id) : null;
			return i != null ? i.count : c != null ? c.count : k != null ? k.count : 0;
		}

		static void AddItem(Device d, ItemType type, int id, int howMuch) {
			if (type == ItemType.Ingredient) AddItem(d.ingredients, id, howMuch);
			else if (type == ItemType.Cookie) AddItem(d.cookies, id, howMuch);
			else if (type == ItemType.Drink) AddItem(d.drinks, id, howMuch);
		}

		static void AddItem<T>(List<OwnedItem<T>> list, int id, int howMuch) where T : Item {
			OwnedItem<T> owned = list.FirstOrDefault(o => o.itemId == id);
			if (owned == null) list.Add(new OwnedItem<T>(id, howMuch));
			else owned.count += howMuch;
		}

		object UpdateUserOwnedMonster(OwnedMonsterUpdate u, Device d) {
			OwnedMonster monster = d.monsters.FirstOrDefault(m => m.monsterId == u.monsterId);
			if (monster == null) return Money(d, "not owned");
			if (u.ability1.HasValue || u.ability2.HasValue || u.ability3.HasValue) {
				JObject baseMonster = Find("monsters", u.monsterId);
				int price1 = (int)baseMonster["priceCurrency1"], price2 = (int)baseMonster["priceCurrency2"];
				string paid = Pay(d, price2 > 0 ? 0 : price1, price2 > 0 ? price2 : 0);
				if (paid != "ok") return Money(d, paid);
				if (u.ability1.HasValue) monster.ability1 = u.ability1.Value;
				if (u.ability2.HasValue) monster.ability2 = u.ability2.Value;
				if (u.ability3.HasValue) monster.ability3 = u.ability3.Value;
			}
			if (u.addExperience.HasValue) {
				monster.experience += u.addExperience.Value;
				d.info.totalUserXp += u.addExperience.Value;
				d.info.maxMonsterLevel = Math.Max(d.info.maxMonsterLevel, monster.level);
			}
			if (u.attack.HasValue) monster.attack = u.attack.Value;
			if (u.defence.HasValue) monster.defence = u.defence.Value;
			if (u.luck.HasValue) monster.luck = u.luck.Value;
			if (u.displayName != null) monster.displayName = u.displayName;
			if (u.currentHealth.HasValue) monster.currentHealth = u.currentHealth.Value;
			if (u.currentHealthSetTime.HasValue) monster.currentHealthSetTime = u.currentHealthSetTime.Value;
			return Money(d, "ok");
		}

		/// <summary>
		/// Another player's monster near the level, else a made-up one of a monster that level may meet.
		/// </summary>
		object GetOpponentMonster(BuyItem b, Device d) {
			int level = Math.Max(1, b.id);
			List<OwnedMonster> others = _devices.Values.Where(o => o != d).SelectMany(o => o.monsters).Where(m => Math.Abs(m.level - level) <= 1).ToList();
			if (others.Count > 0) {
				OwnedMonster pick = others[_random.Next(others.Count)];
				return new OwnedMonster { monsterId = pick.monsterId, displayName = pick.displayName, experience = pick.experience, attack = pick.attack, defence = pick.defence,
					luck = pick.luck, ability1 = pick.ability1, ability2 = pick.ability2, ability3 = pick.ability3 };
			}
			List<JObject> possible = _cat["monsters"].Children<JObject>().Where(m => (int)m["generateFromUserLevel"] <= level).ToList();
			JObject monster = possible.Count > 0 ? possible[_random.Next(possible.Count)] : (JObject)_cat["monsters"][0];
			OwnedMonster made = new OwnedMonster { monsterId = (int)monster["id"], displayName = "Wild " + monster["name"], experience = OwnedMonster.GetNeededXPAtLevel(level) + 10 };
			for (int i = 0; i < level; i++) {
				int stat = _random.Next(3);
				if (stat == 0) made.attack++; else if (stat == 1) made.defence++; else made.luck++;
			}
			return made;
		}

		object SetRated(BuyItem b, Device d) {
			if (d.info.ratedCurrentPlatform) return new SimpleResponse("already rated");
			if (b.id > 0 && !Discover(d, b.id)) return new SimpleResponse("already discovered");
			if (b.id == 0) d.money.currency1 += (int)_cat["rateCurrency1"];
			d.info.ratedCurrentPlatform = true;
			return new SimpleResponse("ok");
		}

		object AddSlots(BuyItem b, Device d) {
			if (b.quantity < 1 || d.info.monsterSlots + b.quantity > (int)_cat["maxMonsterSlots"]) return new SimpleResponse("no slots");
			d.info.monsterSlots += b.quantity;
			return new SimpleResponse("ok");
		}

		object UpdateUserData(UserInfoUpdate u, Device d) {
			Device previous;
			if (!string.IsNullOrEmpty(u.previousDeviceId) && u.previousDeviceId != d.id && _devices.TryGetValue(u.previousDeviceId, out previous)) {
				// The new install takes over the old one's data under its own id.
				_devices.Remove(previous.id);
				d.info = previous.info; d.money = previous.money; d.monsters = previous.monsters; d.discovered = previous.discovered;
				d.ingredients = previous.ingredients; d.cookies = previous.cookies; d.drinks = previous.drinks; d.challenges = previous.challenges;
				d.info.deviceId = d.money.deviceId = d.challenges.deviceId = d.id;
			}
			if (u.displayName != null) d.info.displayName = u.displayName;
			if (u.facebookId != null) d.info.facebookId = u.facebookId;
			if (u.maxMonsterLevel.HasValue) d.info.maxMonsterLevel = Math.Max(d.info.maxMonsterLevel, u.maxMonsterLevel.Value);
			if (u.totalWonFights.HasValue) d.info.totalWonFights = u.totalWonFights.Value;
			if (u.activeDrinkId.HasValue) d.info.activeDrinkId = u.activeDrinkId.Value;
			if (u.region != null) d.info.region = u.region;
			if (u.tutorialProgress.HasValue) d.info.tutorialProgress = u.tutorialProgress.Value;
			return new SimpleResponse("ok");
		}

		object UpdateUserChallenges(UserChallenges c, Device d) {
			c.deviceId = d.id;
			c.prevUpdateTimestamp = DateTime.UtcNow.Ticks;
			d.challenges = c;
			return new SimpleResponse("ok");
		}

		/// <summary>
		/// There is no store to ask: a receipt that names the offer's product is accepted once.
		/// </summary>
		object ValidateIAP(IAPValidationData v, Device d) {
			int offerId;
			JObject offer = int.TryParse(v.str, out offerId) ? _cat["storeOffers"].SelectMany(list => list["items"]).Cast<JObject>().FirstOrDefault(o => (int)o["id"] == offerId) : null;
			if (offer == null || (string)offer["forStoreGoods"]["type"] != "StoreGoodsIAP") return Money(d, "unknown");
			if (string.IsNullOrEmpty(v.receiptData) || !v.receiptData.Contains("\"" + (string)offer["forStoreGoods"]["productId"] + "\"")) return Money(d, "not bought");
			if (!_usedReceipts.Add(v.receiptData)) return Money(d, "already used");
			if (!CanBuyAgain(d, offer)) return Money(d, "max purchases");
			Grant(d, offer);
			return Money(d, "ok");
		}

		/// <summary>
		/// Uses an owned item, else buys it with paramStr's currency ("1" soft, "2" hard). An
		/// over-time drink (type 3) becomes the active drink unless another one still works.
		/// </summary>
		object UseItem(BuyItem b, Device d) {
			ItemType type = ItemTypeOf(b.type);
			JObject item = type == 0 ? null : Find(ItemList(type), b.id);
			if (item == null) return Money(d, "unknown");
			long now = DateTime.UtcNow.Ticks;
			bool overTime = type == ItemType.Drink && (int)item["type"] == 3;
			if (overTime && d.info.activeDrinkId != b.id && d.info.activeDrinkTimestamp > now) return Money(d, "already other drink active");
			if (Count(d, type, b.id) > 0) {
				AddItem(d, type, b.id, -1);
			} else {
				string paid = b.paramStr == "1" ? Pay(d, (int)Math.Ceiling((double)item["priceCurrency1"]), 0)
					: b.paramStr == "2" ? Pay(d, 0, (int)Math.Ceiling((double)item["priceCurrency2"])) : "not enough";
				if (paid != "ok") return Money(d, paid);
			}
			if (overTime) {
				long from = d.info.activeDrinkId == b.id ? Math.Max(now, d.info.activeDrinkTimestamp) : now;
				d.info.activeDrinkId = b.id;
				d.info.activeDrinkTimestamp = from + (int)item["paramInt"] * TimeSpan.TicksPerSecond;
			}
			return Money(d, "ok");
		}

		object AddUserItems(List<BuyItem> items, Device d) {
			if (items.Any(i => i.quantity < 1 || i.quantity > 10 || ItemTypeOf(i.type) == 0 || Find(ItemList(ItemTypeOf(i.type)), i.id) == null)) return new SimpleResponse("unknown");
			foreach (BuyItem i in items) AddItem(d, ItemTypeOf(i.type), i.id, i.quantity);
			return new SimpleResponse("ok");
		}

		/// <summary>
		/// A 256x256 fully transparent PNG.
		/// </summary>
		static byte[] BlankTile() {
			if (_tile != null) return _tile;
			const int size = 256;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			header[2] = size >> 8; header[6] = size >> 8; header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
				zlib.Write(new byte[size * (1 + size * 4)], 0, size * (1 + size * 4));
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return _tile = png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data) {
			byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typeAndData) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteBigEndian(png, (uint)data.Length);
			png.Write(typeAndData, 0, typeAndData.Length);
			WriteBigEndian(png, ~crc);
		}

		static void WriteBigEndian(Stream s, uint value) {
			s.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
		}
	}
}
