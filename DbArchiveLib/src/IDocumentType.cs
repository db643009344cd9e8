/*
 * Read-only description of a document type: Name, DisplayName, hDocType and a Permissions integer.
 */
using System;

namespace DbArchiveLib
{
    public interface IDocumentType
    {
        string Name { get; }
        String DisplayName { get; }
        int hDocType { get; }
        int Permissions { get; }
         
    }

     
} 
