/*
 * A thermal expansion view record that adds two reference IDs to its base class and sets its
 * display name.
 */
using System;
using System.Collections.Generic;
using DilatometerOptionController.Toolchains;
using Newtonsoft.Json;

namespace DilatometerOptionController.Records
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ThermExpViewRecord : ExpanCoeffViewRecord
    {
        [JsonProperty("Reference Table ID")]
        public string referenceDataID { get; set; }

        [JsonProperty("Comparison Reference ID")]
        public string comparisonReferenceID { get; set; }


        public ThermExpViewRecord() : base()
        {
            name = "Thermal Expansion Coeff View";
        }

        /// <summary>
        /// Adds no checks of its own: the two reference IDs are not validated and only the base
        /// rules apply.
        /// </summary>
        public override List<DOCError> Validate()
        {
            List<DOCError> errors = new List<DOCError>();

            errors.AddRange(base.Validate());

            return errors;
        }

        /// <summary>
        /// Passing this with its static type lets the visitor pick the Visit overload that best
        /// matches ThermExpViewRecord.
        /// </summary>
        public override void Accept(IToolchainVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
