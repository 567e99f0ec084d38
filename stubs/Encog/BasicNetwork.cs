// Stand-in for Encog (Encog.Neural.Networks, .Layers, .Structure): a real feed-forward network of layers with optional
// bias neurons and an activation function per layer.
//
// Building one from layer sizes and weights:
//	BasicNetwork network = new BasicNetwork();
//	network.AddLayer(new BasicLayer(new ActivationLinear(), true, 4));	// input layer (its activation is never applied)
//	network.AddLayer(new BasicLayer(new ActivationSigmoid(), true, 5));
//	network.AddLayer(new BasicLayer(new ActivationSigmoid(), false, 1));	// output layer
//	network.Structure.FinalizeStructure();
//	network.DecodeFromArray(weights);
//
// The weight array is in Encog's flat order: the layer pairs from the output back to the input; within a pair, for each
// neuron of the later layer in turn, the weights from every neuron of the earlier layer, its bias neuron last. For
// 4:B->5:B->1 that is 6 weights into the output neuron (5 hidden + bias), then 5 x 5 weights into the hidden neurons
// (4 inputs + bias each): 31 weights. A bias neuron always outputs 1.
using System;
using System.Collections.Generic;
using Encog.ML;
using Encog.ML.Data;
using Encog.ML.Data.Basic;
using Encog.Engine.Network.Activation;
using Encog.Neural.Networks.Layers;
using Encog.Neural.Networks.Structure;

namespace Encog.Neural.Networks.Layers
{
	public partial class BasicLayer
	{
		public readonly IActivationFunction ActivationFunction;
		public readonly bool HasBias;
		public readonly int NeuronCount;

		public BasicLayer(IActivationFunction activationFunction, bool hasBias, int neuronCount)
		{
			ActivationFunction = activationFunction;
			HasBias = hasBias;
			NeuronCount = neuronCount;
		}

		internal int TotalCount
		{
			get { return NeuronCount + (HasBias ? 1 : 0); }
		}
	}
}

namespace Encog.Neural.Networks.Structure
{
	public partial class NeuralStructure
	{
		internal readonly List<BasicLayer> Layers = new List<BasicLayer>();
		internal double[] Weights;
		// WeightIndex[l]: where the weights into layer l start in Weights.
		internal int[] WeightIndex;

		public void FinalizeStructure()
		{
			WeightIndex = new int[Layers.Count];
			int index = 0;
			for (int l = Layers.Count - 1; l > 0; l--)
			{
				WeightIndex[l] = index;
				index += Layers[l].NeuronCount * Layers[l - 1].TotalCount;
			}
			Weights = new double[index];
		}
	}
}

namespace Encog.Neural.Networks
{
	public partial class BasicNetwork : IMLEncodable
	{
		public readonly NeuralStructure Structure = new NeuralStructure();

		public void AddLayer(BasicLayer layer)
		{
			Structure.Layers.Add(layer);
		}

		public int EncodedArrayLength()
		{
			return Structure.Weights.Length;
		}

		public void DecodeFromArray(double[] encoded)
		{
			// Only the first Weights.Length values are read, so a longer array is accepted here,
			// unlike Encog, which throws on any length mismatch. A shorter array makes Array.Copy
			// throw ArgumentException.
			Array.Copy(encoded, Structure.Weights, Structure.Weights.Length);
		}

		public void Compute(double[] input, double[] output)
		{
			List<BasicLayer> layers = Structure.Layers;
			double[] weights = Structure.Weights;
			BasicLayer first = layers[0];
			double[] values = new double[first.TotalCount];
			Array.Copy(input, values, first.NeuronCount);
			if (first.HasBias)
				values[first.NeuronCount] = 1.0;
			for (int l = 1; l < layers.Count; l++)
			{
				BasicLayer from = layers[l - 1];
				BasicLayer to = layers[l];
				double[] next = new double[to.TotalCount];
				int index = Structure.WeightIndex[l];
				for (int j = 0; j < to.NeuronCount; j++)
				{
					double sum = 0;
					for (int i = 0; i < from.TotalCount; i++)
						sum += weights[index++] * values[i];
					next[j] = sum;
				}
				to.ActivationFunction.ActivationFunction(next, 0, to.NeuronCount);
				if (to.HasBias)
					next[to.NeuronCount] = 1.0;
				values = next;
			}
			Array.Copy(values, output, layers[layers.Count - 1].NeuronCount);
		}

		public IMLData Compute(IMLData input)
		{
			double[] inputArray = new double[input.Count];
			for (int i = 0; i < inputArray.Length; i++)
				inputArray[i] = input[i];
			double[] output = new double[Structure.Layers[Structure.Layers.Count - 1].NeuronCount];
			Compute(inputArray, output);
			return new BasicMLData(output, false);
		}
	}
}
