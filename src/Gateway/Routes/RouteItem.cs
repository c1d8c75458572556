/*
 * An immutable, serializable record of a full route definition: path, key prefix, country
 * identifiers, allowed address length range, and cached and active flags. Every property is
 * assigned once in the constructor and has a private setter.
 */
using System;

namespace SMSCenter.Gateway.Routes
{
    [Serializable]
    public class RouteItem
    {
        public RouteItem(string routePath, string routeKey, string countryCode, string countryTelCode,
            byte minLength, byte maxLength, string registrar, string location, string destination, bool isCached, bool isActive)
        {
            RoutePath = routePath;
            RouteKey = routeKey;
            CountryCode = countryCode;
            CountryTelCode = countryTelCode;
            MinLength = minLength;
            MaxLength = maxLength;
            Registrar = registrar;
            Location = location;
            Destination = destination;
            IsCached = isCached;
            IsActive = isActive;
        }
        
        public string RoutePath { get; private set; }
        public string RouteKey { get; private set; }
        public string CountryCode { get; private set; }
        public string CountryTelCode { get; private set; }
        /// <summary>
        /// The length bounds are bytes, so they range from 0 to 255. RouteTinyItem carries the same
        /// four matching fields (path, key, min and max length), loaded from route.Routes.
        /// </summary>
        public byte MinLength { get; private set; }
        public byte MaxLength { get; private set; }
        public string Registrar { get; private set; }
        public string Location { get; private set; }
        public string Destination { get; private set; }
        public bool IsCached { get; private set; }
        public bool IsActive { get; private set; }
    }
}
