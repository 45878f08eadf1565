// Stand-in for CSLA .NET (Csla.dll): business rules - a rule list per object, checked for one
// property or all, with the broken ones kept; CommonRules.Required; the validation exception.
using System;
using System.Collections.Generic;
using Csla.Core;

namespace Csla.Rules
{
    public interface IBusinessRule
    {
        IPropertyInfo PrimaryProperty { get; }
        /// <summary>Returns the broken-rule description, or null when the rule holds.</summary>
        string Check(object value);
    }

    public class BrokenRulesCollection : List<string>
    {
        public override string ToString()
        {
            return string.Join(Environment.NewLine, ToArray());
        }
    }

    public class BusinessRules
    {
        private readonly Csla.Core.BusinessBase target;
        private readonly List<IBusinessRule> rules = new List<IBusinessRule>();
        private readonly Dictionary<IBusinessRule, string> broken = new Dictionary<IBusinessRule, string>();

        internal BusinessRules(Csla.Core.BusinessBase target)
        {
            this.target = target;
        }

        public void AddRule(IBusinessRule rule)
        {
            rules.Add(rule);
        }

        public BrokenRulesCollection BrokenRules
        {
            get
            {
                var list = new BrokenRulesCollection();
                list.AddRange(broken.Values);
                return list;
            }
        }

        /// <summary>Checks every rule of the object.</summary>
        public void CheckRules()
        {
            foreach (IBusinessRule rule in rules)
                Check(rule);
        }

        /// <summary>Checks the rules of one property.</summary>
        public void CheckRules(IPropertyInfo property)
        {
            foreach (IBusinessRule rule in rules)
                if (rule.PrimaryProperty.Name == property.Name)
                    Check(rule);
        }

        private void Check(IBusinessRule rule)
        {
            string description = rule.Check(target.ReadPropertyValue(rule.PrimaryProperty));
            if (description == null)
                broken.Remove(rule);
            else
                broken[rule] = description;
        }
    }
}

namespace Csla.Rules.CommonRules
{
    /// <summary>The property must have a value (a string must not be empty).</summary>
    public class Required : IBusinessRule
    {
        private readonly IPropertyInfo property;

        public Required(IPropertyInfo primaryProperty)
        {
            property = primaryProperty;
        }

        public IPropertyInfo PrimaryProperty { get { return property; } }

        public string Check(object value)
        {
            if (value == null || (value is string && ((string)value).Length == 0))
                return property.Name + " required";
            return null;
        }
    }
}

namespace Csla.Validation
{
    /// <summary>Thrown by Save when the object breaks a rule.</summary>
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }
}
