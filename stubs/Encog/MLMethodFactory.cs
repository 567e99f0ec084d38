// Stand-in for Encog (Encog.ML.Factory.MLMethodFactory): builds a feed-forward BasicNetwork from Encog's architecture
// text, e.g. "4:B->SIGMOID->5:B->SIGMOID->1": layers "count" or "count:B" (B: the layer has a bias neuron), and
// activation names that apply to the layers after them (the layers before any name are linear). Weights start at 0.
using System;
using Encog.Engine.Network.Activation;
using Encog.Neural.Networks;
using Encog.Neural.Networks.Layers;

namespace Encog.ML.Factory
{
	public partial class MLMethodFactory
	{
		public const string TYPE_FEEDFORWARD = "feedforward";

		public IMLMethod Create(string methodType, string architecture, int input, int output)
		{
			if (methodType != TYPE_FEEDFORWARD)
				throw new NotSupportedException("MLMethodFactory: unknown method type " + methodType);
			BasicNetwork network = new BasicNetwork();
			IActivationFunction activation = new ActivationLinear();
			foreach (string token in architecture.Split(new string[] { "->" }, StringSplitOptions.None))
			{
				string part = token.Trim().ToUpperInvariant();
				if (part == "SIGMOID")
					activation = new ActivationSigmoid();
				else if (part == "LINEAR")
					activation = new ActivationLinear();
				else
				{
					string[] pieces = part.Split(':');
					bool bias = pieces.Length > 1 && pieces[1].Trim() == "B";
					network.AddLayer(new BasicLayer(activation, bias, int.Parse(pieces[0].Trim())));
				}
			}
			network.Structure.FinalizeStructure();
			return network;
		}
	}
}
