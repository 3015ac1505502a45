/*
 * Exposes a single accessor that returns an IServiceProvider for document opening.
 */
using System;

namespace com.ibm.team.scm.common
{
    public interface IDocumentOpenServiceProvider
    {
        IServiceProvider GetDocumentOpenServiceProvider();
    }
}
