/*
 * Holds one scenario: its label, setup, readiness check, ordered actions and teardown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IntegrationTest;

public class TestDefinition{
  public string label;
  public System.Action setup;
  public System.Func<bool> alwaysCheck;
  public List<System.Func<bool>> actions;
  public System.Action teardown;
}
