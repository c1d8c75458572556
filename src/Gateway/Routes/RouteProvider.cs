/*
 * Resolves an address to a route path, prices a route for a named rate, and lists the gateways
 * allowed to carry a message. start loads routes, rate names and the gateway set tables into
 * dictionaries, and stop clears them, so lookups depend on a completed start. Route matching goes
 * through a prefix index keyed by the first three characters of each route key. Prices and
 * route-to-gateway-set mappings are fetched lazily from stored procedures and cached per rate id
 * or per group id under syncLock. Each cache is emptied once it grows past 5000 entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Utils;

using System.Threading;
using System.Diagnostics;
using System.Linq;
using SMSCenter.Gateway.Messages;
using SMSCenter.Gateway.MessageTypes.Internals;
using SMSCenter.Gateway.MessageTypes;

namespace SMSCenter.Gateway.Routes
{
    public class RouteProvider : Service
    {
        /// <summary>
        /// Maps RoutePath to its route and is used only for existence checks. A repeated RoutePath
        /// row makes loadRoutes throw.
        /// </summary>
        private SerializableDictionary<string, RouteTinyItem> routeItems;
        /// <summary>
        /// Prefix index: the key is the first three characters of a RouteKey, or the whole key if
        /// shorter. The value lists routes in query order, so earlier rows win when several match
        /// in FindRoutePath.
        /// </summary>
        private SerializableDictionary<string, SerializableList<RouteTinyItem>> routeCache;
        private SerializableDictionary<string, byte> rates;
        /// <summary>
        /// One price cache per rate id, keyed "routePath@messageTypeId". loadRates creates every
        /// inner dictionary, so getRate can index it without checking.
        /// </summary>
        private SerializableDictionary<byte, SerializableDictionary<string, decimal>> routeRates;
        private SerializableDictionary<string, byte> gatewaySets;
        private SerializableDictionary<string, byte> gatewayGroups;
        /// <summary>
        /// The keys are int, while ids are read and looked up as byte; the byte widens implicitly
        /// to int.
        /// </summary>
        private SerializableDictionary<int, SerializableList<GatewaySetMember>> gatewaySetMembers;
        /// <summary>
        /// One cache per group id, mapping routePath to a gateway set id. The inner dictionaries
        /// are created in loadGatewaySets.
        /// </summary>
        private SerializableDictionary<byte, SerializableDictionary<string, byte>> routeGatewaySets;

        private Regex regexEmail;

        /// <summary>
        /// A fixed route path for email that is never loaded from the database. IsRouteExist and
        /// FindValidGateways accept it as a known route.
        /// </summary>
        private string emailPath = "/email/";
        private string emailGatewayName = "Email";

        /// <summary>
        /// The prefix length used both when building routeCache and when searching it; the two uses
        /// must agree.
        /// </summary>
        private int _routeCahcePatternSize = 3;
        /// <summary>
        /// Cache limit: once a per-rate or per-group cache holds more than this many entries, it is
        /// emptied before the next insert.
        /// </summary>
        private int _ratesCacheSize = 5000;


        public RouteProvider() : base("Routes", "")
        {
            // Compiled once and shared. FindRoutePath runs it only on addresses that contain '@'.
            this.regexEmail = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            this.routeItems = new SerializableDictionary<string, RouteTinyItem>();
            this.routeCache = new SerializableDictionary<string, SerializableList<RouteTinyItem>>();
            this.rates = new SerializableDictionary<string, byte>();
            this.routeRates = new SerializableDictionary<byte, SerializableDictionary<string, decimal>>();
            this.gatewaySets = new SerializableDictionary<string, byte>();
            this.gatewaySetMembers = new SerializableDictionary<int, SerializableList<GatewaySetMember>>();
            this.gatewayGroups = new SerializableDictionary<string, byte>();
            this.routeGatewaySets = new SerializableDictionary<byte, SerializableDictionary<string, byte>>();
        }

        /// <summary>
        /// Serialises cache reads and fills in getRate and getGatewaySet.
        /// </summary>
        private object syncLock = new object();

        /// <summary>
        /// Returns a snapshot that turns the name-to-id map into (id, name) pairs, in the
        /// dictionary's enumeration order. GatewaySets and GatewayGroups below work the same way.
        /// </summary>
        public KeyValuePair<int, string>[] Rates
		{
			get
			{
				SerializableList<KeyValuePair<int, string>> ratesList = new SerializableList<KeyValuePair<int, string>>();
				foreach (KeyValuePair<string, byte> item in rates)
				{
					ratesList.Add(new KeyValuePair<int, string>(item.Value, item.Key));
				}
				return ratesList.ToArray();
			}
		}

        public KeyValuePair<int, string>[] GatewaySets
        {
            get
            {
                SerializableList<KeyValuePair<int, string>> gatewaySetsList = new SerializableList<KeyValuePair<int, string>>();
                foreach (KeyValuePair<string, byte> item in gatewaySets)
                {
                    gatewaySetsList.Add(new KeyValuePair<int, string>(item.Value, item.Key));
                }
                return gatewaySetsList.ToArray();
            }
        }

        public KeyValuePair<int, string>[] GatewayGroups
        {
            get
            {
                SerializableList<KeyValuePair<int, string>> gatewayGroupsList = new SerializableList<KeyValuePair<int, string>>();
                foreach (KeyValuePair<string, byte> item in gatewayGroups)
                {
                    gatewayGroupsList.Add(new KeyValuePair<int, string>(item.Value, item.Key));
                }
                return gatewayGroupsList.ToArray();
            }
        }
        
        /// <summary>
        /// Fixed paths come first: email by type key or by address shape, then the two id-number
        /// types. After that comes the prefix search, which returns "" when nothing matches or when
        /// the address is empty.
        /// </summary>
        public string FindRoutePath(string address, IMessageType messageType)
        {
            string retVal = string.Empty;

            if (messageType.Key == "email" || (address.Contains("@") && regexEmail.IsMatch(address)))
            {
                return emailPath;
            }

            if (messageType.Key == "tckimliksms" || messageType.Key == "tckimlikunicodesms")
            {
                return "/tckimlik/";
            }

            if (messageType.Key == "verginosms" || messageType.Key == "verginounicodesms")
            {
                return "/vergino/";
            }

            // For "905321234567" the pattern is "905", and the loop tries the buckets "905", "90"
            // and "9" in turn, so longer bucket keys are tried first.
            string sPattern = address.Length < _routeCahcePatternSize ? address : address.Substring(0, _routeCahcePatternSize);
            for (int i = sPattern.Length; i > 0; i--)
            {
                string sRoutePattern = sPattern.Substring(0, i);

                SerializableList<RouteTinyItem> routes;
                if (routeCache.TryGetValue(sRoutePattern, out routes))
                {
                    for (int idx = 0; idx < routes.Count; idx++)
                    {
                        RouteTinyItem route = routes[idx];

                        // A route matches only if its full RouteKey prefixes the address and the
                        // address length lies within the inclusive [MinLength, MaxLength] range.
                        // Within a bucket, the first such route in query order wins.
                        if (address.StartsWith(route.RouteKey) &&
                            address.Length <= route.MaxLength &&
                            address.Length >= route.MinLength)
                        {
                            retVal = route.RoutePath;
                            break;
                        }
                    }
                }

                // Stops at the first bucket that produced a match, so shorter prefixes are never
                // consulted after a hit.
                if (retVal != string.Empty)
                {
                    break;
                }
            }

            return retVal;
        }

        public bool IsRouteExist(string routePath)
        {
            // The email path counts as existing even though it is not in routeItems.
            return routeItems.ContainsKey(routePath) || routePath == emailPath;
        }
        
        /// <summary>
        /// unicodesms is priced as plain SMS: a new SmsMessageType is swapped in, so both share one
        /// cache key and one stored-procedure type. The method returns -1 for an unknown rate name
        /// or route, and getRate can also yield -1 from the database.
        /// </summary>
        public decimal GetRate(string routePath, string rateName, IMessageType messageType)
        {
            if (messageType.Key == "unicodesms") { messageType = new SmsMessageType(); }

            byte rateId;
            if (rates.TryGetValue(rateName, out rateId) && IsRouteExist(routePath))
            {
                return getRate(routePath, rateId, messageType);
            }
            return -1.0M;
        }
        
        /// <summary>
        /// Returns an empty list when the route or the group name is unknown, or when the route has
        /// no gateway set (id 0). Otherwise it lists the set's members in load order whose type key
        /// equals messageType and whose inclusive priority range holds the priority, compared as
        /// bytes. For example, a member with range 1–3 accepts priority 2 but not 4.
        /// </summary>
        public IList<string> FindValidGateways(string routePath, string routeGatewayGroup, string messageType,
            MessagePriority messagePriority)
        {
            IList<string> retVal = new SerializableList<string>();

            if (messageType == "email" || routePath == emailPath)
            {
                retVal.Add(emailGatewayName);
                return retVal;
            }

            byte gatewayGroup;
            if (IsRouteExist(routePath) && gatewayGroups.TryGetValue(routeGatewayGroup, out gatewayGroup))
            {
                byte routeGatewaySetId = getGatewaySet(routePath, gatewayGroup);
                if (routeGatewaySetId > 0)
                {
                    // The set id returned from the database must be one loaded into
                    // gatewaySetMembers; otherwise this indexer finds no entry.
                    for (int i = 0; i < gatewaySetMembers[routeGatewaySetId].Count; i++)
                    {
                        GatewaySetMember gatewaySetMember = gatewaySetMembers[routeGatewaySetId][i];
                        if (messageType == gatewaySetMember.MessageType &&
                            (byte)messagePriority >= (byte)gatewaySetMember.MinPrority &&
                            (byte)messagePriority <= (byte)gatewaySetMember.MaxPrority)
                        {
                            retVal.Add(gatewaySetMember.GatewayName);
                        }
                    }
                }
            }

            return retVal;
        }
        
        /// <summary>
        /// Loading happens after base.start, in the order routes, rates, gateway sets. An exception
        /// from a loader, such as the one rethrown by loadGatewaySets, leaves start. The loaders
        /// use Add, so a second start relies on stop having cleared everything.
        /// </summary>
        protected override void start()
        {
            base.start();

            this.loadRoutes();
            this.loadRates();
            this.loadGatewaySets();
        }

        /// <summary>
        /// All dictionaries, including both lazy caches, are emptied before base.stop, so a later
        /// start reloads from scratch.
        /// </summary>
        protected override void stop()
        {
            routeCache.Clear();
            routeItems.Clear();
            rates.Clear();
            routeRates.Clear();
            gatewayGroups.Clear();
            routeGatewaySets.Clear();
            gatewaySets.Clear();
            gatewaySetMembers.Clear();

            base.stop();
        }

        private void loadRoutes()
        {
            // Only active routes are loaded. The ORDER BY (IsChached descending, then RoutePath
            // descending) sets the order within each routeCache bucket, which decides which route
            // wins when several match. MinLength and MaxLength must come back as tinyint for the
            // byte casts.
            MainSystem.Context.Databases.System.ExecuteReader(
                "SELECT RoutePath,RouteKey,MinLength,MaxLength FROM route.Routes WHERE IsActive=1 ORDER BY IsChached DESC,RoutePath DESC",
                CommandType.Text, CommandBehavior.Default, null,
                delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        RouteTinyItem routeItem = new RouteTinyItem(
                            (string)reader["RoutePath"],
                            (string)reader["RouteKey"],
                            (byte)reader["MinLength"],
                            (byte)reader["MaxLength"]
                            );

                        // This uses the same prefix rule as FindRoutePath, so a key such as "44"
                        // is stored under "44" and found when i reaches 2.
                        string sPattern = routeItem.RouteKey.Length < _routeCahcePatternSize ? routeItem.RouteKey : routeItem.RouteKey.Substring(0, _routeCahcePatternSize);
                        if (!routeCache.ContainsKey(sPattern))
                        {
                            routeCache.Add(sPattern, new SerializableList<RouteTinyItem>());
                        }

                        routeCache[sPattern].Add(routeItem);
                        routeItems.Add(routeItem.RoutePath, routeItem);
                    }
                }
                );
        }

        private void loadRates()
        {
            MainSystem.Context.Databases.System.ExecuteReader(
                "SELECT RateId,RateName FROM route.Rates",
                CommandType.Text, CommandBehavior.Default, null,
                delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        // RateId must arrive as tinyint for the unboxing cast. Each rate gets an
                        // empty price cache here, which is why getRate never has to create one.
                        byte rateId = (byte)(reader["RateId"]);
                        string rateName = (string)reader["RateName"];

                        rates.Add(rateName, rateId);
                        routeRates.Add(rateId, new SerializableDictionary<string, decimal>());
                    }
                }
                );
        }
        
        private void loadGatewaySets()
        {
            try
            {
                // Reads three result sets in a fixed order through NextResult: groups, then sets,
                // then members. Members are appended to the list created for their set in the
                // second pass, so every member row must name a set loaded in that pass. Any
                // failure is logged and rethrown.
                MainSystem.Context.Databases.System.ExecuteReader(@"
					SELECT GatewaySetGroupId, GatewaySetGroupName FROM route.GatewaySetGroups;        
					SELECT GatewaySetId, GatewaySetName FROM route.GatewaySets;
					SELECT GatewaySetId, GatewayName, MessageType, MinPriority, MaxPriority FROM route.GatewaySetMembers",
                CommandType.Text, CommandBehavior.Default, null,
                delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        byte gatewaySetGroupId = (byte)(reader["GatewaySetGroupId"]);
                        string gatewaySetGroupName = (string)(reader["GatewaySetGroupName"]);

                        gatewayGroups.Add(gatewaySetGroupName, gatewaySetGroupId);
                        routeGatewaySets.Add(gatewaySetGroupId, new SerializableDictionary<string, byte>());
                    }

                    Log.Info("GatewaySetGroups added");

                    reader.NextResult();
                    while (reader.Read())
                    {
                        byte gatewaySetId = (byte)(reader["GatewaySetId"]);
                        string gatewaySetName = (string)(reader["GatewaySetName"]);

                        gatewaySets.Add(gatewaySetName, gatewaySetId);
                        gatewaySetMembers.Add(gatewaySetId, new SerializableList<GatewaySetMember>());
                    }

                    Log.Info("GatewaySets added");

                    reader.NextResult();
                    while (reader.Read())
                    {
                        // The numeric MessageType column is turned into the message type's Key
                        // string, because FindValidGateways compares keys, not ids.
                        GatewaySetMember item = new GatewaySetMember(
                            (string)(reader["GatewayName"]),
                            MainSystem.Context.Gateway.MessageTypes.GetMessageTypeById((byte)(reader["MessageType"])).Key,
                            (MessagePriority)(reader["MinPriority"]),
                            (MessagePriority)(reader["MaxPriority"])
                            );
                        gatewaySetMembers[(byte)(reader["GatewaySetId"])].Add(item);
                    }

                    Log.Info("GatewaySetMembers added");
                }
                );
            }
            catch (Exception ex)
            {
                Log.Error("EX routeprovider: An error occurred while loading gateway sets. Stack: " + ex.StackTrace, ex);
                throw;
            }
        }

        private decimal getRate(string routePath, byte rateId, IMessageType messageType)
        {
            string key = routePath + "@" + messageType.Id.ToString();

            decimal retVal;
            bool found;
            lock (syncLock) { found = routeRates[rateId].TryGetValue(key, out retVal); }
            if (!found)
            {
                try
                {
                    Monitor.Enter(syncLock);
                    if (!routeRates[rateId].TryGetValue(key, out retVal))
                    {
                        // Because the test is "> 5000", the cache is emptied when it holds 5001
                        // entries, and after the new entry is added it holds one.
                        if (routeRates[rateId].Count > _ratesCacheSize)
                        {
                            routeRates[rateId].Clear();
                        }

                        retVal = getRateFromDb(routePath, rateId, messageType.Id);
                        routeRates[rateId].Add(key, retVal);
                    }
                }
                finally
                {
                    Monitor.Exit(syncLock);
                }
            }

            return retVal;
        }

        private decimal getRateFromDb(string routePath, byte rateId, byte messageType)
        {
            object val = MainSystem.Context.Databases.System.ExecuteScalar("route.GetRouteRate", CommandType.StoredProcedure,
                new SqlParameter("@RoutePath", routePath),
                new SqlParameter("@RateId", rateId),
                new SqlParameter("@MessageType", messageType));

            // A null or DBNull result becomes -1. Any other value must be a boxed decimal for the
            // unboxing cast to succeed.
            if ((val != null) && (val != DBNull.Value))
            {
                return (decimal)(val);
            }
            return -1.0M;
        }

        /// <summary>
        /// Follows the same double-checked pattern as getRate, keyed by routePath within the
        /// group's cache. A 0 meaning "no set" is cached like any other value.
        /// </summary>
        private byte getGatewaySet(string routePath, byte gatewaySetGroupId)
        {
            byte retVal;
            bool found;
            lock (syncLock) { found = routeGatewaySets[gatewaySetGroupId].TryGetValue(routePath, out retVal); }
            if (!found)
            {
                try
                {
                    Monitor.Enter(syncLock);
                    if (!routeGatewaySets[gatewaySetGroupId].TryGetValue(routePath, out retVal))
                    {
                        if (routeGatewaySets[gatewaySetGroupId].Count > _ratesCacheSize)
                        {
                            routeGatewaySets[gatewaySetGroupId].Clear();
                        }

                        retVal = getGatewaySetFromDb(routePath, gatewaySetGroupId);
                        routeGatewaySets[gatewaySetGroupId].Add(routePath, retVal);
                    }
                }
                finally
                {
                    Monitor.Exit(syncLock);
                }
            }

            return retVal;
        }

        private byte getGatewaySetFromDb(string routePath, byte gatewaySetGroupId)
        {
            object val = MainSystem.Context.Databases.System.ExecuteScalar("route.GetRouteGatewaySet", CommandType.StoredProcedure,
                new SqlParameter("@RoutePath", routePath),
                new SqlParameter("@GatewaySetGroupId", gatewaySetGroupId));

            if ((val != null) && (val != DBNull.Value))
            {
                // The scalar must come back as tinyint so it unboxes to byte; no set found gives
                // 0.
                return (byte)val;
            }
            return 0;
        }
    }

    /// <summary>
    /// A trimmed route holding only the four fields that prefix matching needs.
    /// </summary>
    class RouteTinyItem
    {
        public readonly string RoutePath;
        public readonly string RouteKey;
        public readonly byte MinLength;
        public readonly byte MaxLength;

        public RouteTinyItem(string routePath, string routeKey, byte minLength, byte maxLength)
        {
            this.RoutePath = routePath;
            this.RouteKey = routeKey;
            this.MinLength = minLength;
            this.MaxLength = maxLength;
        }
    }    
}
