/*
 * Sorts lines from a file reader into the sections of a bracketed-header data file: file-header
 * lines after [Header], one comma-separated column header line after [Data], and data rows after
 * that. The section reached is kept in a field, so each later ReadFile call resumes where the
 * previous one stopped and appends further rows. Callers drain rows with HasData and
 * GetNextDataLine, and can look up column positions declared in the file header.
 */
using System;
using System.Collections.Generic;
using GenericFilter.Interfaces;

namespace GenericFilter
{
				public class DatFileReader : IDatFileReader
				{
					private IFileReader _reader;

					private List<string> _fileHeader = new List<string>();
					private List<string> _dataHeader = new List<string>(); //exactly what it says
					private Queue<string> _data = new Queue<string>();

					private enum DatfileSection { fileHeader, dataHeader, data, none };
					/// <summary>
					/// Reading starts at none, where any lines before [Header] are discarded.
					/// </summary>
					DatfileSection _section = DatfileSection.none;

					public DatFileReader(IFileReader reader)
					{
						_reader = reader;
					}

					public void ReadFile()
					{
						var dataIn = _reader.GetDataList();

						while (dataIn.Count > 0)
						{
							var inputLine = dataIn.Dequeue();

							// Blank lines are skipped in every section, so the column header is
							// the first non-blank line after [Data].
							if (inputLine == "")
							{
								continue;
							}
							switch (_section)
							{
								case DatfileSection.none:
									if (string.Equals(inputLine, "[Header]", StringComparison.OrdinalIgnoreCase))
									{
										_section = DatfileSection.fileHeader;
										continue;
									}
									continue;
								case DatfileSection.fileHeader:
									if (string.Equals(inputLine, "[Data]", StringComparison.OrdinalIgnoreCase))
									{
										_section = DatfileSection.dataHeader;
										continue;
									}
									_fileHeader.Add(inputLine);
									continue;
								case DatfileSection.dataHeader:
									// Section markers must match exactly apart from case, with no
									// surrounding spaces.
									_dataHeader = new List<string>(inputLine.Split(',')); //only 1 line
									_section = DatfileSection.data;
									continue;
								case DatfileSection.data:
									_data.Enqueue(inputLine);
									continue;
							}
						}
					}

					public bool HasData()
					{
						return _data.Count > 0;
					}

					public string GetNextDataLine()
					{
						try
						{
							return _data.Dequeue();
						}
						catch (InvalidOperationException)
						{
							// An empty queue becomes a NoDataException; calling HasData first
							// avoids it.
							throw new NoDataException();
						}
					}

					public List<string> GetDataColumnHeaderList()
					{
						return _dataHeader;
					}

					public List<string> GetFileHeader()
					{
						return _fileHeader;
					}

					public int GetTimeColumnIndexFromHeaderMetaData()
					{
						return GetZeroBasedColumnIndex("TIME");
					}

					public int GetCommentColumnIndexFromHeaderMetaData(){
						return GetZeroBasedColumnIndex("COMMENT");
					}

					private int GetZeroBasedColumnIndex(string columnName)
					{
						int zeroBasedId = -1;
						foreach (var headerLine in _fileHeader)
						{
							List<string> words = new List<string>(headerLine.Split(','));
							int num;
							// This matches header lines such as DATATYPE,TIME,3, with the first
							// two words trimmed and compared case-insensitively, which gives 2.
							// When several lines match, the last one wins; -1 means no match.
							if (words.Count >= 3 && words[0].Trim().ToUpper() == "DATATYPE" && words[1].Trim().ToUpper() == columnName && int.TryParse(words[2], out num))
							{
								zeroBasedId = (num) - 1; // need to return zero-based id.
							}
						}
						return zeroBasedId;
					}

					public class NoDataException : Exception
					{
						public NoDataException() { }
					}
				}

				public class DatfileWriterWriteFailure : System.Exception
				{
					public DatfileWriterWriteFailure(string s) : base(s)
					{ }
				}
}
