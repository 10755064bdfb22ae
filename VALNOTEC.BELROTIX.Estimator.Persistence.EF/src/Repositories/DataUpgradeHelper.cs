/*
 * Upgrades stored event JSON. DataUpgradeHelper lazily builds one UpgradeEventDataService with a
 * JSON container factory and forwards each event type and stored text to it. JSONDataContainer
 * parses the text into a JObject, lets the service edit keys and read Version, and writes the
 * result back out through ToText.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using Newtonsoft.Json.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static class DataUpgradeHelper
    {
        private static UpgradeEventDataService upgradeService;
        private static UpgradeEventDataService UpgradeService
        {
            // The service is created on first access and reused for every later call.
            get => upgradeService ?? ( upgradeService = new UpgradeEventDataService( new JSONDataContainerFactory() ) );
        }

        public static string Upgrade(EventType type, string storeData)
        {
            return UpgradeService.Upgrade(type, storeData);
        }
    }

    public sealed class JSONDataContainerFactory : IDataContainerFactory
    {
        public IDataContainer Create(string data)
        {
            return new JSONDataContainer(data);
        }
    }

    public class JSONDataContainer : IDataContainer
    {
        private JObject dataToken;
        public JSONDataContainer(string storedData)
        {
            // JObject.Parse throws on invalid JSON or on any top-level value that is not an
            // object.
            dataToken = JObject.Parse(storedData); 
        }
        public void AddValue( string key, string value )
        {
            // JObject.Add throws if the key already exists.
            dataToken.Add(key, value);
        }

        public void ChangeKeyName( string key, string newKey )
        {
            var property = dataToken.Property(key);
            if (property is null)
            {
                // A missing key is silently ignored.
                return;
            }

            var newProperty = new JProperty(newKey, property.Value );
            // Replace keeps the renamed property in its original position.
            property.Replace( newProperty );
        }

        public void ChangeValue( string key, string newValue )
        {
            var property = dataToken.Property(key);
            if ( property is null )
            {
                return;
            }

            property.Value = newValue;
        }

        public void RemoveValue( string key )
        {
            dataToken.Remove(key);
        }

        public int GetVersion()
        {
            // The cast throws if Version is missing or is not numeric.
            return (int)dataToken.SelectToken("Version");
        }

        public string ToText()
        {
            // ToString produces indented JSON.
            return dataToken.ToString();
        }
    }
}
