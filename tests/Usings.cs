global using System.Linq;
global using TMPro;
global using UnityEngine;
global using Xunit;
