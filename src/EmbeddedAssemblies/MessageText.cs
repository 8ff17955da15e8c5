// Holder for the product's lookup of its hidden text. That text is not part of this source, and
// nothing here decodes it: each call throws.
using System;

namespace EmbeddedAssemblies
{
    public static class MessageText
    {
        public static string Get(int tnId)
        {
            throw new NotSupportedException("The product's hidden text is not part of this source.");
        }
    }
}
