using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Media;
using System.Xml.Serialization;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// Interface to customizable metadata container.
	/// </summary>
	/// <remarks>
	/// A script may use this interface to store custom metadata.
	/// The tagging scheme is implemented with 128-bit Guid.  
	/// </remarks>
	public class CustomDataContainer
	{
		internal delegate int GenericMetadataGetter(System.Guid dataID, System.Runtime.InteropServices.ComTypes.IStream comStream);
		internal delegate void GenericMetadataSetter(System.Guid dataID, UIntPtr cbData, System.Runtime.InteropServices.ComTypes.IStream comStream); 
		readonly GenericMetadataGetter myGetter;
		readonly GenericMetadataSetter mySetter;


		internal CustomDataContainer(GenericMetadataGetter getter, GenericMetadataSetter setter)
		{
			myGetter = getter;
			mySetter = setter;
		}

		///<summary>
		///Retrieve a stream from the Custom Data container using the GUID as a key.
		///</summary>
		///<param name="dataID">The GUID that was passed when the stream was stored.</param>
		///<param name="dataStream">This method will write the stream to the Stream passed here.</param>
		///<returns>True if the method succeeded, and false if there was no data associated with the dataID</returns>
		public bool GetStream(Guid dataID, System.IO.Stream dataStream)
		{
			COMStreamWrapper comStreamWrapper = new COMStreamWrapper(dataStream);
			int returnCode = myGetter(dataID, comStreamWrapper);
			// Zero means the data was found and one means nothing is stored under the id; any
			// other code is raised as a COMException carrying that value.
			if (0 == returnCode)
				return true;
			else if (1 == returnCode)
				return false;
			throw new COMException("Failed to get custom data", returnCode);
		}

		///<summary>
		///Store a stream inside of the Custom Data container.  The user must supply a GUID so the data can be retrieved later if needed. 
		///</summary>
		///<remarks>
		///To delete a stream from the Custom Data container use DeleteData.
		///</remarks>
		///<param name="dataID">The GUID will act as a key for retrieving the custom data at a later point in time.</param>
		///<param name="dataStream">The Stream that you wish to store in the Custom Data Container</param>
		///<param name="cbData">The length of the Stream that is being passed in the stream parameter.  This MUST be greater than 0.</param>
		public void SetStream(Guid dataID, System.IO.Stream dataStream, int cbData)
		{
			if (null == dataStream)
				throw new ArgumentNullException();
			// Zero is kept for DeleteData, so a stored stream always reports at least one byte. An
			// empty array passed to SetBytes ends up here and throws.
			if (0 >= cbData)
				throw new ArgumentOutOfRangeException();

			COMStreamWrapper comStreamWrapper = new COMStreamWrapper(dataStream);
			mySetter(dataID, (UIntPtr)cbData, comStreamWrapper);
		}

		///<summary>
		///Retrieve the serialized data cached under a GUID and convert it to an array of bytes.
		///</summary>
		///<remarks>
		///This method internally allocates a MemoryStream to write the cached data into, and then returns the underlying array of bytes.
		///You should never call this method followed by the SetBytes method.  This will mean an extraneous copying takes place.
		///It is preferible to call the stream variant of this method followed by the SetStream variant of SetStream.
		///</remarks>
		///<param name="dataID">The GUID that indexes into the cached serialized data.</param>
		///<returns>A byte array of raw data, or null on failure.</returns>
		public byte[] GetBytes(Guid dataID)
		{
			System.IO.MemoryStream dataStream = new System.IO.MemoryStream();
			if (!GetStream(dataID, dataStream))
					return null;
			// ToArray copies the whole buffer whatever the position, so no rewind is needed here.
			return dataStream.ToArray();
		}

		///<summary>
		///Store an array of bytes in the Custom Data Container.
		///</summary>
		///<remarks>
		///This method converts the array of bytes into a MemoryStream, and invokes the SetStream method.
		///You should never call this method with the result from the GetBytes method as an argument.  This will result in an extraneous data copy.
		///You should favor the use of the stream version of the SetStream method.
		///</remarks>
		///<param name="dataID">The GUID used to access the stored data at a later time.</param>
		///<param name="data">The array of bytes to store on the custom data container</param>
		public void SetBytes(Guid dataID, Byte[] data)
		{
			SetStream(dataID, new System.IO.MemoryStream(data), data.Length);
		}

		///<summary>
		///This method will remove data cached in the Custom Data Container.
		///</summary>
		///<param name="dataID">The GUID that identifies the data to be removed</param>
		public void DeleteData(Guid dataID)
		{
			// A zero size with a null stream is the delete request. SetStream rejects a length of
			// zero or less, so only this method sends that pair.
			mySetter(dataID, System.UIntPtr.Zero, null);  
		}

		///<summary>
		///This method stores a section of an array of bytes in the Custom Data container.
		///</summary>
		///<param name="dataID">The GUID to be used to recover the data later.</param>
		///<param name="data">The source of the array of bytes.</param>
		///<param name="index">The first index to serialize.</param>
		///<param name="count">The number of bytes to serialize.</param>
		public void SetBytes(Guid dataID, Byte[] data, int index, int count)
		{
			// The MemoryStream exposes only data[index..index+count), so count is also the stored
			// length. For example, index 4 and count 10 store bytes 4 to 13.
			SetStream(dataID, new System.IO.MemoryStream(data, index, count), count);
		}

		///<summary>
		///Returns an obect by deserializing the serialized data from the Custom Data container.
		///</summary>
		/// <param name="dataID">The GUID that was used to serialize the data.</param>
		/// <returns>The deserialized object or null on failure.</returns>
		public object GetObject(Guid dataID)
		{
			System.IO.MemoryStream dataStream = new System.IO.MemoryStream();
			if (!GetStream(dataID, dataStream))
				return null;
			// The getter has just written into the stream, so rewind it; deserializing from the
			// current position would start after the data.
			dataStream.Seek(0, System.IO.SeekOrigin.Begin);
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			return binaryFormatter.Deserialize(dataStream);
		}

		///<summary>
		///This method will set an arbitrary object in the Custom Data Container.
		///</summary>
		///<remarks>
		///To use this method you must ensure the passed object is serializable.  All .NET classes tagged with the Serializable attribute can be used with this 
		///method.
		///
		///In the standard .NET serialization model, all members of your class will also have to be serializable.
		///Reference types such as your custom classes will need to be tagged as serializable.
		/// </remarks>
		/// <param name="dataID">The GUID that will act as an index into the custom data storage.</param>
		/// <param name="obj">The object to store in the Custom Data Container.</param>
		public void SetObject(Guid dataID, object obj)
		{
			System.IO.MemoryStream dataStream = new System.IO.MemoryStream();
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			binaryFormatter.Serialize(dataStream, obj);
			// Rewind so the setter reads the serialized bytes from the start and not from the end
			// of the write.
			dataStream.Seek(0, System.IO.SeekOrigin.Begin);

			// SetStream takes the length as an int, so a longer payload cannot be described to it.
			if (Int32.MaxValue < dataStream.Length)
				throw new ArgumentException("serialized object too large");

			SetStream(dataID, dataStream, (int)(dataStream.Length));

		}
	}

	public class DataExchange : IDataExchange
	{
		/// <summary>
		/// Adding under an existing id replaces the old value whatever its type.
		/// </summary>
		public void AddInt(string id, int data) { m_items[id] = data; }
		public void AddUInt(string id, uint data) { m_items[id] = data; }
		public void AddInt64(string id, long data) { m_items[id] = data; }
		public void AddUInt64(string id, ulong data) { m_items[id] = data; }
		public void AddFloat(string id, float data) { m_items[id] = data; }
		public void AddDouble(string id, double data) { m_items[id] = data; }
		public void AddString(string id, string data) { m_items[id] = data; }

		protected T GetAndRemove<T>(string id, T defVal)
		{
			object obj;
			if (m_items.TryGetValue(id, out obj))
			{
				// Each value can be read once; a second call for the same id gets the default.
				m_items.Remove(id);
				// This unboxes, so the stored type must match T exactly. A value added with AddInt
				// and read through GetAndRemoveInt64 throws InvalidCastException.
				return (T)obj;
			}
			return defVal;
		}
		
		public void GetAndRemoveInt(string id, out int data)
		{
			// A missing id gives -1, the same as a stored -1.
			data = GetAndRemove<int>(id, -1);
		}
		public void GetAndRemoveUInt(string id, out uint data)
		{
			data = GetAndRemove<uint>(id, 0);
		}
		public void GetAndRemoveInt64(string id, out long data)
		{
			data = GetAndRemove<long>(id, -1);
		}
		public void GetAndRemoveUInt64(string id, out ulong data)
		{
			data = GetAndRemove<ulong>(id, 0);
		}
		public void GetAndRemoveFloat(string id, out float data)
		{
			data = GetAndRemove<float>(id, -1);
		}
		public void GetAndRemoveDouble(string id, out double data)
		{
			data = GetAndRemove<double>(id, -1);
		}
		public void GetAndRemoveString(string id, out string data)
		{
			data = GetAndRemove<string>(id, "");
		}

		protected Dictionary<string, object> m_items = new Dictionary<string, object>();
	}

	//If you add paramters to this class, the setter must be checked to not overwrite values previously set.
	public class CaptionDoubleClickEventArgs : EventArgs
	{
		private Boolean myGenericSizeChange = false;
		private Size myControlSize = new Size();
		/// <summary>
		/// This starts true and only the two setters clear it; nothing sets it back.
		/// </summary>
		private Boolean myNoSizeChange = true;

		public CaptionDoubleClickEventArgs(Size size)
		{
			myControlSize = size;
		}

		public Boolean NoSizeChange
		{
			get { return myNoSizeChange; }
		}

		public Boolean GenericSizeChange
		{
			get { return myGenericSizeChange; }
			set
			{
				// Setting true also records that a size change was requested. Setting false leaves
				// NoSizeChange untouched, so an earlier request stays recorded.
				if (value)
				{
					myNoSizeChange = false;
					myGenericSizeChange = true;
				}
				else
					myGenericSizeChange = value;
			}
		}
		public Size ControlSize
		{
			get { return myControlSize; }
			set 
			{ 
				// Any assignment counts as a change, even one that repeats the current size.
				myNoSizeChange = false;
				myControlSize = value; 
			}
		}
	}

	[System.ComponentModel.DesignerCategory("Code")]
	public class DockableControlWPF : DockableControl
	{
		System.Windows.Forms.Integration.ElementHost m_elementHost;
		public DockableControlWPF(string instanceName) : base(instanceName)
		{
			this.m_elementHost = new System.Windows.Forms.Integration.ElementHost();
            // Layout is held off while the host and form properties are set. ResumeLayout(false)
            // then re-enables it without forcing a layout pass right away.
            this.SuspendLayout();

            m_elementHost.Dock = DockStyle.Fill;
			m_elementHost.Location = new System.Drawing.Point(0, 0);
			m_elementHost.Name = "m_elementHost";
			m_elementHost.TabIndex = 0;
			m_elementHost.Text = "m_elementHost";
            // The host stays empty until SetWPFChild supplies the WPF content.
            m_elementHost.Child = null;

            this.AutoSize = true;
            this.Controls.Add(m_elementHost);
            this.Name = GetType().Name;
            this.Text = GetType().Name;
            this.Size = new Size(500, 600);
            this.ResumeLayout(false);
        }

        public void SetWPFChild(System.Windows.UIElement child)
        {
            m_elementHost.Child = child;
        }

    }
}
