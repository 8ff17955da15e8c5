// Holder for the product's lookup of its hidden text. That text is not part of this source, and
// nothing here decodes it: each call throws.
using System;

namespace Ldcommon
{
    public static class BasicFunctions
    {
        public static string EncodeString(string tcText)
        {
            throw new NotSupportedException("The product's hidden text is not part of this source.");
        }
    }
}
