/*
 * Builds an orchestrator payload from a parsed form response and three text templates.
 * BuildPostData first stamps OrchId and JobKey into the response's hidden fields. Only when an
 * input template is given does it deserialize that template, add new transaction and provenance
 * ids, fill consent and category data, and put the answers plus selected hidden fields into Data.
 * It then copies hidden-field values into the settings and config and assigns the results to this
 * instance.
 */
using Valribex.Processing.BusinessObjects.Base.Standard.Implementation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rensavio.Common.UniqueIdGenerator.Standard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LinkedIn.BusinessObjects
{
    public class OrchInput
    {
        public List<Entity> Config { get; set; }
        public List<Entity> Settings { get; set; }
        public List<Entity> Data { get; set; }
        public JObject ConsentData { get; set; }
        public JArray Categories { get; set; }

        /// <summary>
        /// Mutates data: its hidden fields gain or update OrchId and JobKey, and data.Answers
        /// itself grows. With a blank orchestratorInputTemplate only those hidden-field updates
        /// happen. The template must deserialize with non-null Config and Settings lists, because
        /// entities are added to them.
        /// </summary>
        public void BuildPostData(FormResponse data, string orchestratorInputTemplate, string consentDataTemplate, string categoriesTemplate, string jobKey = null, string orchestratorId = null)
        {
            if (!string.IsNullOrWhiteSpace(orchestratorId))
            {
                Entity existingOrchId = data.HiddenFields.FirstOrDefault(s => s.Name.Equals("OrchId", StringComparison.InvariantCultureIgnoreCase));
                if (existingOrchId == null)
                {
                    existingOrchId = new Entity { Name = "OrchId" };
                    data.HiddenFields.Add(existingOrchId);
                }
                existingOrchId.Value = orchestratorId;
            }

            if (!string.IsNullOrWhiteSpace(jobKey))
            {
                Entity existingJobKey = data.HiddenFields.FirstOrDefault(s => s.Name.Equals("JobKey", StringComparison.InvariantCultureIgnoreCase));
                if (existingJobKey == null)
                {
                    existingJobKey = new Entity { Name = "JobKey" };
                    data.HiddenFields.Add(existingJobKey);
                }
                existingJobKey.Value = jobKey;
            }

            if (!string.IsNullOrWhiteSpace(orchestratorInputTemplate))
            {
                OrchInput inputData = JsonConvert.DeserializeObject<OrchInput>(orchestratorInputTemplate);
                //Set the transaction and provenance ids
                inputData.Config.Add(CreateEntity("TransactionID", Guid.NewGuid().ToString("D")));
                inputData.Config.Add(CreateEntity("ProvenanceID", UniqueIdGenerator.GenerateUniqueId()));

                //Process the consent data
                if (!string.IsNullOrWhiteSpace(consentDataTemplate))
                {
                    inputData.ConsentData = BuildConsentData(data, consentDataTemplate.Split('|').ToList());
                }

                //Process the activation channel preferences
                if (!string.IsNullOrWhiteSpace(categoriesTemplate))
                {
                    // The categories template must be a JSON array. It is parsed again on each
                    // call, so values filled in one call do not carry into the next.
                    inputData.Categories = BuildCategories(data, JArray.Parse(categoriesTemplate));
                }

                //Process the data.
                inputData.Data = data.Answers;
                // Data is the same list as data.Answers, so Source and SoltetecCreative hidden fields
                // are appended to the submission's answers as well.
                inputData.Data.AddRange(data.HiddenFields.Where(f => f.Name.Equals("Source", StringComparison.InvariantCultureIgnoreCase) || f.Name.Equals("SoltetecCreative", StringComparison.InvariantCultureIgnoreCase)));

                //Set the orchestrator settings for the form data lookups.
                ReplaceValue(inputData.Settings, "Provisioner", data.HiddenFields, "Provisioner");
                // These calls run after the stamping at the top, so OrchId and JobKey arguments
                // take precedence over values that arrived in the submission's hidden fields.
                ReplaceValue(inputData.Settings, "OrchId", data.HiddenFields, "OrchId");

                //Set the job key for reporting.
                ReplaceValue(inputData.Config, "JobKey", data.HiddenFields, "JobKey");

                //Set all the new properties
                this.Config = inputData.Config;
                this.ConsentData = inputData.ConsentData;
                this.Categories = inputData.Categories;
                this.Data = inputData.Data;
                this.Settings = inputData.Settings;
            }
        }

        private Entity CreateEntity(string name, string value) => new Entity { Name = name, Value = value };

        /// <summary>
        /// Both names match case-insensitively. When the data has no matching entry, the template's
        /// value is kept, or null for a newly added entry. Example: Settings without Provisioner
        /// and a hidden field Provisioner=X gain Provisioner=X.
        /// </summary>
        private void ReplaceValue(List<Entity> list, string listItemName, List<Entity> data, string dataItemName)
        {
            // An item absent from the template is added to the list, so the data value is kept.
            Entity orchId = list.FirstOrDefault(s => s.Name.Equals(listItemName, StringComparison.InvariantCultureIgnoreCase));
            if (orchId == null)
            {
                orchId = new Entity { Name = listItemName };
                list.Add(orchId);
            }
            orchId.Value = data.FirstOrDefault(f => f.Name.Equals(dataItemName, StringComparison.InvariantCultureIgnoreCase))?.Value ?? orchId.Value;
        }

        /// <summary>
        /// An entry is selected when a consent valued "true" (in any case) has a name contained in
        /// it. Once selected, it is removed from values, so it lands in only one list. Example:
        /// entries Email|Phone with Email=true and Phone=false give ConsentList [Email] and
        /// NoConsentList [Phone].
        /// </summary>
        private JObject BuildConsentData(FormResponse data, List<string> values)
        {
            List<string> selected = new List<string>();
            foreach (Entity consent in data.Consents)
            {
                selected.AddRange(values.Where(v => consent.Value.Equals("true", StringComparison.InvariantCultureIgnoreCase) && v.Contains(consent.Name)));
                values.RemoveAll(v => selected.Contains(v));
            }

            return JObject.FromObject(
                new
                {
                    ConsentList = selected,
                    NoConsentList = values
                });
        }

        /// <summary>
        /// Fills the category tree in place and recurses into each non-empty Categories array. Each
        /// node's Channels property named after a consent gets that consent's value in lower case,
        /// so "True" becomes "true". Every node needs a Channels object with a property for each
        /// consent name, and a Categories token, or the access throws.
        /// </summary>
        private JArray BuildCategories(FormResponse data, JArray categories)
        {
            foreach (JToken category in categories)
            {
                JObject channels = (JObject)category.SelectToken("Channels");
                foreach (Entity consent in data.Consents)
                {
                    channels.Property(consent.Name).Value = consent.Value.ToLower();
                }

                JToken subCategories = category.SelectToken("Categories");
                if (subCategories.HasValues)
                {
                    BuildCategories(data, (JArray)subCategories);
                }
            }

            return categories;
        }
    }
}
