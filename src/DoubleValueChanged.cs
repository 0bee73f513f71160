/*
 * Handler for a double value's change, given the amount it changed by.
 */
public delegate void DoubleValueChanged(double valueChange);
