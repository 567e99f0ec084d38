/*
 * Builds a small Encog feed-forward network from a fixed weight table and, when constructed, runs
 * one sample input through it and logs the result. The static factory can also be used on its own
 * to get the ready network.
 */
using UnityEngine;
using Encog.ML.Factory;

using Encog.ML;
using Encog.ML.Data;
using Encog.ML.Data.Basic;
using Encog.Neural.Networks;

public class NeuralNetwork {
	/// <summary>
	/// 61 values, matching the architecture's size with a bias on each non-output layer: (4+1)*5 +
	/// (5+1)*5 + (5+1)*1 = 25 + 30 + 6.
	/// </summary>
	public readonly static double[] WEIGHTS = {0.8940321532, 0.8771871009, -1.6685301952, 0.3878394627, -1.0775685877, -1.0076958014, 0.7724947984, 0.9828870918, 0.6310185935, -0.3804553202, -0.1746448911, -0.1496089828, 1.2660577999, 0.4928817159, -0.8252556723, -0.1585917074, 0.296885481, -0.2262659998, -1.7802313753, 0.2544919973, -0.1162764315, 0.837400498, -0.1751181058, 0.2849129966, 0.5460188985, 0.279033322, 0.946466127, 0.2693880243, -0.6057221008, -0.0718271103, -1.3793543964, 0.2782212983, 0.5161328627, 0.1648338749, -0.6765566244, -0.1130807484, -0.0018009448, -0.0900501952, -0.0887418124, 2.9766510442, -0.4542751045, -0.1563748352, 0.7258364282, 0.3685021042, 0.6268666907, -0.471950173, 0.2592920833, -0.3032336468, -0.7832755568, 0.3345506585, 0.4663543136, 0.1491276065, -0.0342774016, -0.3306259235, -0.2351764886, 0.8266869062, -0.82861535, 0.4777176425, 0.361592715, 0.7907043136, -0.8208493611};
	
	
	public NeuralNetwork()
	{
		IMLMethod method = createNetwork();
		BasicNetwork m = (BasicNetwork) method;
		// The same four inputs go through both Compute overloads, array and IMLData, and each
		// output is logged.
		double[] input = { 0.5, 1, 0.5, 0.5 };
		double[] output = { 0 };
		m.Compute(input, output );
		Debug.Log("output: " + output[0]);
		
		IMLData data = new BasicMLData(input, true);
        BasicMLData result = (BasicMLData)m.Compute(data);
        Debug.Log("output: " + result.Data[0]);
	}
	
	
	
	public static IMLMethod createNetwork() {
		MLMethodFactory methodFactory = new MLMethodFactory();
		// Four inputs, two hidden layers of five, and one output, with sigmoid activations and
		// bias neurons ("B") on each non-output layer.
		IMLMethod method = methodFactory.Create(MLMethodFactory.TYPE_FEEDFORWARD, "4:B->SIGMOID->5:B->SIGMOID->5:B->SIGMOID->1", 0, 0);
		IMLEncodable m = (IMLEncodable) method;
		m.DecodeFromArray(WEIGHTS);
		return method;
	}
}
