/*
 * Wraps the town and city entity methods as public calls on a MarshalByRefObject, so callers in
 * another application domain can use the internal database methods through it. Create and Update
 * return the same instance they receive, with Id filled in after a create. Read returns a new
 * instance, which keeps its defaults, Id 0, when no row matches.
 */
using System;
using System.Collections.Generic;

namespace SMSCenter.IYSOrg
{
    [Serializable]
    public class IYSOrgCityTownProvider : MarshalByRefObject
    {
        /// <summary>
        /// Returns the argument itself after Create has set its Id, not a fresh object read back
        /// from the database.
        /// </summary>
        public IYSOrgTown IYSOrgCityTownProvider_Towns_Create(IYSOrgTown town)
        {
            town.Create();
            return town;
        }
        public IYSOrgTown IYSOrgCityTownProvider_Towns_Read(int id)
        {
            IYSOrgTown iysOrgTown = new IYSOrgTown();
            iysOrgTown.Read(id);
            return iysOrgTown;
        }
        public IYSOrgTown IYSOrgCityTownProvider_Towns_Update(IYSOrgTown town)
        {
            town.Update();
            return town;
        }
        /// <summary>
        /// The temporary instance only gives access to the instance method. Its own fields are
        /// never used.
        /// </summary>
        public void IYSOrgCityTownProvider_Towns_Delete(int id)
        {
            IYSOrgTown iysOrgTown = new IYSOrgTown();
            iysOrgTown.Delete(id);
        }
        public List<IYSOrgTown> IYSOrgCityTownProvider_Towns_ReadByCityId(int cityId)
        {
            return IYSOrgTown.ReadByCityId(cityId);
        }

        public IYSOrgCity IYSOrgCityTownProvider_Cities_Create(IYSOrgCity city)
        {
            city.Create();
            return city;
        }
        public IYSOrgCity IYSOrgCityTownProvider_Cities_Read(int id)
        {
            IYSOrgCity iysOrgCity = new IYSOrgCity();
            iysOrgCity.Read(id);
            return iysOrgCity;
        }
        public List<IYSOrgCity> IYSOrgCityTownProvider_Cities_ReadAll()
        {
            return IYSOrgCity.ReadAll();
        }
        public IYSOrgCity IYSOrgCityTownProvider_Cities_Update(IYSOrgCity city)
        {
            city.Update();
            return city;
        }
        public void IYSOrgCityTownProvider_Cities_Delete(int id)
        {
            IYSOrgCity iysOrgCity = new IYSOrgCity();
            iysOrgCity.Delete(id);
        }
    }
}
