using System;

namespace BRIRIREX.Stream.Interfaces
{
   /////////////////////////////////////////////////////////////////////////////////////
   /// <summary>
   /// Is the encapsulation of an output stream provided by an IOutstreamProvider.
   /// </summary>
   public interface IOutStream : IDisposable
   {
      /// <summary>
      /// One line per call; dispose to release the underlying file.
      /// </summary>
      void WriteLine (string outline);
   }
}
