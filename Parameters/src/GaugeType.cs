namespace Parameters {
	/// <summary>
	/// The kinds of gauges: Linear, GradientLinear and Circular.
	/// </summary>
	public enum GaugeType {
		Linear = 0,
		GradientLinear,
		Circular
	};
}
