using System;
using BRIRIREX.Stream.Interfaces;
using System.IO;

namespace BRIRIREX.Stream
{
	/// <summary>
	/// Provides access to the file library for writing various test data to.
	/// </summary>
	class OutfileStreamProvider : IOutstreamProvider
	{ 
		#region members
		private readonly string fileName;
		#endregion
		#region constructors
		/// <summary>
		/// Takes the name of the data file to be written.
		/// </summary>
		/// <param name="outfileName"></param>
		public OutfileStreamProvider( string outfileName )
		{
			fileName = outfileName;
			OverwriteText = false;
		}
		#endregion
		#region properties
		/// <summary>
		/// Sets or gets whether the file stream should overwrite previously
		/// existing data.
		/// </summary>
		public bool OverwriteText { get; set; }
		#endregion

		#region stream operations

		/// <summary>
		/// Instantiates a IOutStream
		/// </summary>
		/// <returns>Returns an <code> OutfileStream </code>.  If fileName is blank, 
		/// no write attempts are made and no data is written.</returns>
		public IOutStream ProvideStream()
		{
			OutfileStream theSW = null;
			try
			{
				// An empty name returns null without touching the disk. A null name also ends in
				// null, through the catch below.
				if( fileName != "" )
				{
					if( OverwriteText )
					{
						theSW = new OutfileStream( File.CreateText( fileName ) );
						// Only the first stream truncates the file. Later calls append, so they
						// keep what that stream wrote. If CreateText throws, the flag stays set.
						OverwriteText = false;
					}
					else
					{
						theSW = new OutfileStream( File.AppendText( fileName ) );
					}
				}
			}
			catch ( Exception )
			{
				// The failure is only logged, so callers must handle a null stream.
				Console.WriteLine(@"Unable to create writestream to file: " + fileName);
			}
			return theSW;
		}
		#endregion
	}
}
