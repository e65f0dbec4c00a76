using PELTELOR.ELREVIA.LadderObject;

namespace PELTELOR.ELREVIA.Tests
{
	/// <summary>Models the tests share: built the way the editor and the importers build them.</summary>
	internal static class Models
	{
		public static Operand Op(string expression, string comment = null, Modifier modifier = null)
			=> new Operand(expression, comment, modifier);

		public static Contact Contact(string expression, bool negated = false)
			=> new Contact(Op(expression, null, negated ? Modifier.Negated : Modifier.None));

		public static Coil Coil(string expression, Storage storage = Storage.None)
			=> new Coil(Op(expression, null, new Modifier(false, Edge.None, storage)));

		public static Input In(string pin, params ILadderElement[] elements)
			=> new Input(new Pin(pin, Modifier.None), new Sequence(elements));

		public static Output Out(string pin, string variable = null)
			=> new Output(new Pin(pin, Modifier.None), variable == null ? null : new OutVariable(Op(variable)));

		/// <summary>
		/// Two networks: "start" holds a contact, a closed branch of two contacts and a set coil;
		/// "timer" holds a TON block fed by a contact and an input variable, then a coil.
		/// </summary>
		public static LadderDataModel TwoNetworks(string firstContact = "start", string comment = "Motor on")
		{
			var first = new Network("n1", "Start", comment, null, false, new Sequence(
				Contact(firstContact),
				new ParallelClosed(new Sequence(Contact("b")), new Sequence(Contact("c", negated: true))),
				Coil("motor", Storage.Set)));
			var block = new Block("TON", Op("timer1"), CallType.FunctionBlock,
				new[] { In("IN", Contact("run")), In("PT", new InVariable(Op("T#5S"))) },
				new[] { Out("Q"), Out("ET", "elapsed") }, false, false);
			var second = new Network("n2", "Timer", "", "L2", false, new Sequence(block, Coil("lamp")));
			return new LadderDataModel(new[] { first, second });
		}
	}
}
