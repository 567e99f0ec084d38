using UnityEngine;
using System;
using System.Globalization;
using Encog.ML;
using Encog.ML.Factory;
using Encog.Neural.Networks;

// Reads the AI's neural networks (one per objective, AIManager names them "objective_NN") from text files in
// Resources/Data/NeuralNetworks:
//   line 1: the layer sizes from the inputs to the outputs, e.g. "12,20,9"
//   line 2: the activation function of the layers after the input, e.g. "SIGMOID"
//   then:   the weights, separated by commas or white space, in the order of BasicNetwork.DecodeFromArray (Encog's flat
//           network: from the output layer back to the first hidden one; for each neuron of a layer, the weights from each
//           neuron of the layer before it, that layer's bias neuron last)
// Every layer but the output one has a bias neuron.
public static class EgReader
{
	public const string NEURAL_NETWORKS_PATH = "Data/NeuralNetworks/";

	public static BasicNetwork loadNeuralNetwork(string name)
	{
		TextAsset textAsset = (TextAsset)Resources.Load(NEURAL_NETWORKS_PATH + name, typeof(TextAsset));
		if (textAsset == null)
		{
			Debug.LogError("EgReader::loadNeuralNetwork - no network file " + NEURAL_NETWORKS_PATH + name);
			return null;
		}

		string[] lines = textAsset.text.Split(new char[] { '\n' }, 3);
		string[] layerSizes = lines[0].Trim().Split(',');
		string activation = lines[1].Trim();

		string architecture = layerSizes[0].Trim();
		for (int i = 1; i < layerSizes.Length; i++)
		{
			architecture += ":B->" + activation + "->" + layerSizes[i].Trim();
		}

		string[] values = lines[2].Split(new char[] { ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		double[] weights = new double[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			weights[i] = double.Parse(values[i], CultureInfo.InvariantCulture);
		}

		IMLMethod method = new MLMethodFactory().Create(MLMethodFactory.TYPE_FEEDFORWARD, architecture, 0, 0);
		IMLEncodable encodable = (IMLEncodable)method;
		if (weights.Length != encodable.EncodedArrayLength())
		{
			Debug.LogError("EgReader::loadNeuralNetwork - " + name + " has " + weights.Length + " weights, " + architecture + " needs " + encodable.EncodedArrayLength());
			return null;
		}
		encodable.DecodeFromArray(weights);
		return (BasicNetwork)method;
	}
}
