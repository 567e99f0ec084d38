// Stand-in for Encog (Encog.ML, Encog.ML.Data, Encog.ML.Data.Basic): the machine-learning method and data interfaces.
namespace Encog.ML
{
	public partial interface IMLMethod
	{
	}

	// A method whose parameters (for a network: its weights) can be set from one flat array.
	public partial interface IMLEncodable : IMLMethod
	{
		int EncodedArrayLength();
		void DecodeFromArray(double[] encoded);
	}
}

namespace Encog.ML.Data
{
	public partial interface IMLData
	{
		double this[int index] { get; }
		int Count { get; }
	}
}

namespace Encog.ML.Data.Basic
{
	public partial class BasicMLData : IMLData
	{
		public double[] Data;

		public BasicMLData(double[] d, bool copy)
		{
			Data = copy ? (double[])d.Clone() : d;
		}

		public double this[int index]
		{
			get { return Data[index]; }
		}

		public int Count
		{
			get { return Data.Length; }
		}
	}
}
