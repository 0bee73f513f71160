/*
 * Handler for an int value's change, given the amount it changed by.
 */
public delegate void IntValueChanged(int valueChange);
