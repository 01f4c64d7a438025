/*
 * Concrete measurement view for raw dilation: it sets its default name, keeps MeasureViewRecord's
 * region check as its whole validation, and dispatches itself to the visitor's overload for this
 * type.
 */
using System.Collections.Generic;
using DilatometerOptionController.Toolchains;
using Newtonsoft.Json;

namespace DilatometerOptionController.Records
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RawDilationViewRecord : MeasureViewRecord {

        public RawDilationViewRecord()
        {
            name = "Dilation View";
        }

        public override List<DOCError> Validate()
        {
            List<DOCError> errorList = base.Validate();
            return errorList;
        }

        public override void Accept(IToolchainVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
