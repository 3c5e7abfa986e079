/*
 * Holds accounts and their forms, and writes them as a Config/Accounts/Account/Forms XML tree.
 * Each account's forms come from Form.BuildXmlFromObject, and ConnectionReference is not written
 * to the XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LinkedIn.BusinessObjects
{
    public class Config
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public System.Guid ConnectionReference { get; set; }

        public XElement BuildXmlFromObject()
        {
            return new XElement("Config", new XElement("Accounts", Accounts.Select(a => new XElement("Account", new XAttribute("linkedInAccountId", a.AccountId), new XElement("Forms", a.Forms.Select(f => f.BuildXmlFromObject()))))));
        }
    }

    public class Account
    {
        public int AccountId { get; set; }
        public List<Form> Forms { get; set; } = new List<Form>();
    }
}
