/*
 * Keeps one in-memory copy of the platform's persistent memory block and reads or writes typed
 * values at fixed byte offsets in it. Every getter and setter loads the block on first use through
 * init. Setters change only the in-memory copy, and nothing reaches storage until Flush writes the
 * whole buffer back. Callers pick the offsets, so overlapping offsets overwrite each other's
 * bytes.
 */
using System;
using System.Text;
using Sce.PlayStation.Core.Environment;
 

namespace NorlaTix
{
	public static class UserDefault
	{
		
		private static byte[] persistentMemoryData = null;

		/// <summary>
		/// Byte layout of the saved slots: int at 1–4, bool at 5, float at 7–10, string bytes from
		/// 11, its character count at 111–114, then an int at 115–118, a float at 119–122 and a
		/// bool at 123.
		/// </summary>
		public static int MYINT = 1;
		public static int MYBOOL = 5;
		public static int MYFLOAT = 7;
		/// <summary>
		/// The string region spans the 100 bytes before MYSTRINGLENGTH, which is room for 50 UTF-16
		/// characters.
		/// </summary>
		public static int MYSTRING = 11;
		public static int MYSTRINGLENGTH = 111;
		
		public static int MYINT2 = 115;
		
		public static int MYFLOAT2 = 119;
		
		public static int MYBOOL2 = 123;
		
		/// <summary>
		/// Reads only once, so later calls keep the existing buffer, including any changes not yet
		/// flushed.
		/// </summary>
		public static void init(){
			if (persistentMemoryData == null) {
				persistentMemoryData = PersistentMemory.Read();
			}
		}

		public static void SetIntegerForKey(int offset, int val){
			if (persistentMemoryData == null) {
				init();
			}
			// BitConverter uses the machine's byte order, and GetIntegerForKey reads the same four
			// bytes back with that order.
			byte[] byteArray = BitConverter.GetBytes (val);
			for (int i = 0; i < byteArray.Length; i++) {
				persistentMemoryData[offset+i] = byteArray[i];
			}
		}
		
		public static void SetFloatForKey(int offset, float val){
			if (persistentMemoryData == null) {
				init();
			}
			byte[] byteArray = BitConverter.GetBytes (val);
			for (int i = 0; i < byteArray.Length; i++) {
				persistentMemoryData[offset+i] = byteArray[i];
			}
		}
		
		public static void SetBoolForKey(int offset, bool val){
			if (persistentMemoryData == null) {
				init();
			}
			int temp;
			if (val==true) {
				temp = 1;
			}
			else{
				temp = 0;
			}
			// True is stored as 1 and false as 0; GetBoolForKey treats any byte other than 1 as
			// false.
			persistentMemoryData [offset] = (byte)temp;
		}

		//string: need offset2 to record string length
		public static void SetStringForKey(int offset, int offset2, string val){
			if (persistentMemoryData == null) {
				init();
			}
			// Length counts UTF-16 code units and Encoding.Unicode writes two bytes per unit, so a
			// 3-character string fills 6 bytes at offset and stores 3 at offset2.
			int length = val.Length;
			byte[] byteArray = Encoding.Unicode.GetBytes (val);
			for (int i = 0; i < byteArray.Length; i++) {
				persistentMemoryData[offset+i] = byteArray[i];
			}
			
			byte[] byteArray2 = BitConverter.GetBytes (length);
			for (int i = 0; i < byteArray2.Length; i++) {
				persistentMemoryData[offset2+i] = byteArray2[i];
			}
		}
		
		
		
		public static int GetIntegerForKey(int offset){
			if (persistentMemoryData == null) {
				init();
			}
			byte[] byteArray = new byte[4];
			
			for (int i = 0; i < 4; i++) {
				byteArray[i] = persistentMemoryData[offset+i];
			}
			return BitConverter.ToInt32(byteArray, 0);
		}
		
		public static float GetFloatForKey(int offset){
			if (persistentMemoryData == null) {
				init();
			}
			byte[] byteArray = new byte[4];
			for (int i = 0; i < 4; i++) {
				byteArray[i] = persistentMemoryData[offset+i];
			}
			return BitConverter.ToSingle(byteArray, 0);
		}
		
		public static bool GetBoolForKey(int offset){
			if (persistentMemoryData == null) {
				init();
			}
			if (persistentMemoryData[offset]==1) {
				return true;
			}
			else{
				return false;
			}
		}
		
		//string: need offset2 to get string length
		public static string GetStringForKey(int offset, int offset2){
			if (persistentMemoryData == null) {
				init();
			}
			
			byte[] byteArray = new byte[4];
			
			for (int i = 0; i < 4; i++) {
				byteArray[i] = persistentMemoryData[offset2+i];
			}
			int length = BitConverter.ToInt32(byteArray, 0);
			// The stored character count is doubled to get the byte count: a stored 3 reads 6
			// bytes from offset.
			int charLen = length * 2;
			byte[] byteArray2 = new byte[charLen];
		
			for (int i = 0; i < charLen; i++) {
				byteArray2[i] = persistentMemoryData[offset+i];
			}
			string x = "";
			// A stored count of zero returns an empty string without decoding anything.
			if (length==0) {
				x="";
			}
			else{
				x = Encoding.Unicode.GetString(byteArray2);
			}
			
			
			return x;
		}

		
		/// <summary>
		/// Writes the entire buffer, so every change made since the last Flush is saved at once.
		/// </summary>
		public static void Flush(){
			PersistentMemory.Write (persistentMemoryData);
		}

	}
}
