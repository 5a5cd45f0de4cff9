/*
 * Sends register reads and writes to a bus-specific transfer object picked by each register's Bus,
 * from the static map that Initialize fills; Initialize must run first, or the lookups throw
 * KeyNotFoundException. The single-register methods go through CmodComm.Current, and the masked
 * ones then update the register's buffered copy. The non-burst methods handle one register at a
 * time, report progress after each one and stop early when the callback returns false. The burst
 * methods split the list by slave and then by bus. Each group goes to its bus object when that
 * object says it can burst the group, and otherwise falls back to the non-burst loop, with its
 * progress scaled into the overall percentage.
 */
using TelneVo.Cmod;
using TelneVo.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Data
{
    internal class CmodTransfer
    {
		/// <summary>
		/// Worker run for one group: it gets the bus, the group's targets on that bus, and a
		/// progress callback already scaled to the group's share of the whole.
		/// </summary>
		private delegate void DoBurstIOCallback<T>(BusType bus, IEnumerable<T> targets, ProgramData.IOProgressCallbackType progressCallback);
		/// <summary>
		/// One transfer object per bus, shared by all callers; Dictionary.Add throws
		/// ArgumentException on a repeated key, so Initialize can only succeed once.
		/// </summary>
		private static Dictionary<BusType, ITransferPhy> m_TransferPhys = new Dictionary<BusType, ITransferPhy>();

		private static ITransferPhy TransferPhy(ProgramData.Register register)
		{
			// Throws KeyNotFoundException when the register's bus has no entry.
			return m_TransferPhys[register.Bus];
		}

		/// <summary>
		/// Splits the targets by bus, in the map's key order, and calls doBurstIO once per bus;
		/// targets become registers to read their bus and are turned back into T with toTarget.
		/// Targets whose bus is not a key are never passed on. This loop does not stop when the
		/// callback returns false.
		/// </summary>
		private static void BurstRegisterIO_PerBus<T>(IEnumerable<T> targets, Func<T, ProgramData.Register> toRegister, Func<ProgramData.Register, T> toTarget, DoBurstIOCallback<T> doBurstIO, ProgramData.IOProgressCallbackType progressCallback)
		{
			int iTotal = targets.Count();
			var registers = targets.Select(toRegister).ToArray();
			int iCompleted = 0;

			foreach (var bus in m_TransferPhys.Keys)
			{
				var loopBusDevices =
					from _register in registers
					where _register.Bus == bus
					select toTarget(_register);
				// The query is deferred: Count runs it once and doBurstIO runs it again, so
				// toTarget is called on each pass.
				var iLoopBusCount = loopBusDevices.Count();

				ProgramData.IOProgressCallbackType pcb = (int _progress) =>
				{
					// iCompleted is read when the callback fires, before this group's count is
					// added. Example: 10 targets, 4 done, a group of 3 at 50% gives (400 + 150) /
					// 10 = 55 percent, with integer division.
					return ProgramData.CallbackIOProgress(progressCallback, ((iCompleted * 100) + (iLoopBusCount * _progress)) / iTotal);
				};

				doBurstIO(bus, loopBusDevices, pcb);
				iCompleted += iLoopBusCount;
			}

			// Sent after all buses, so the caller always ends at 100.
			ProgramData.CallbackIOProgress(progressCallback, 100);
		}

		/// <summary>
		/// Groups the registers by each value from Slaves(), takes that slave's registers from
		/// ChildrenOf, and runs the per-bus split on each group with a callback scaled to the
		/// group's share. Percentages therefore nest: the slave's share first, then the bus's share
		/// within it.
		/// </summary>
		private static void BurstRegisterIO_PerSlave<T>(IEnumerable<T> targets, Func<T, ProgramData.Register> toRegister, Func<ProgramData.Register, T> toTarget, DoBurstIOCallback<T> doBurstIO, ProgramData.IOProgressCallbackType progressCallback)
		{
			int iTotal = targets.Count();
			var registers = targets.Select(toRegister).ToArray();
			int iCompleted = 0;

			foreach (var slave in registers.Slaves())
			{
				var loopSlaveNodes =
					from _register in registers.ChildrenOf(slave)
					select toTarget(_register);
				var iLoopSlaveCount = loopSlaveNodes.Count();

				ProgramData.IOProgressCallbackType pcb = (int _progress) =>
				{
					return ProgramData.CallbackIOProgress(progressCallback, ((iCompleted * 100) + (iLoopSlaveCount * _progress)) / iTotal);
				};

				// The per-bus pass ends by reporting 100 to pcb, which maps to the end of this
				// slave's share.
				BurstRegisterIO_PerBus(loopSlaveNodes, toRegister, toTarget, doBurstIO, pcb);
				iCompleted += iLoopSlaveCount;
				// Checked only between slaves, so a stop request takes effect once the current
				// slave's group has finished.
				if (ProgramData.CallbackIOProgress(progressCallback, (iCompleted * 100) / iTotal) == false)
				{
					break;
				}
			}

			// Sent even after an early stop.
			ProgramData.CallbackIOProgress(progressCallback, 100);
		}

		/// <summary>
		/// Must run before any other member is used, since every transfer looks its bus up in this
		/// map.
		/// </summary>
		public static void Initialize()
		{
			m_TransferPhys.Add(BusType.I2C, new I2CTransfer());
            m_TransferPhys.Add(BusType.SPI, new SPITransfer());
            m_TransferPhys.Add(BusType.DWI, new DWITransfer());
            m_TransferPhys.Add(BusType.SWIRE, new SWireTransfer());
        }

		public static int VolatileReadRegister(ProgramData.Register register)
		{
			// Goes straight to the bus object with the current connection and leaves the
			// register's buffered value unchanged.
			return TransferPhy(register).VolatileReadRegister(CmodComm.Current, register);            
		}

		public static void VolatileWriteRegister(ProgramData.Register register, int data)
		{
			TransferPhy(register).VolatileWriteRegister(CmodComm.Current, register, data);
		}

		public static void MaskedReadRegister(ProgramData.Register register, int? mask)
		{
			// Reads the whole register; UpdateBufferredOnRead then applies the mask, null
			// included, to the buffered copy.
			int iRegisterValue = VolatileReadRegister(register);
			register.UpdateBufferredOnRead(iRegisterValue, mask);
		}

		/// <summary>
		/// A null mask, or one selecting the same bits as the full BitMask, writes value directly
		/// with no read. Any other mask first reads the hardware and merges value in with
		/// UpdateBits, so the bits outside the mask keep their current state.
		/// </summary>
		public static void MaskedWriteRegister(ProgramData.Register register, int value, int? mask)
        {
			//If specified, a mask is compared against its bitmask
            //If they are the same, there is no need to apply the mask
            if(mask != null && register.BitMask(mask.Value) != register.BitMask())
			{
                value = VolatileReadRegister(register).UpdateBits(mask.Value, value);
			}

			//Now write the shadow register
			VolatileWriteRegister(register, value);
			// Runs only after the write returns, so a write that throws leaves the buffered value
			// untouched.
			register.UpdateBufferredOnWrite(value, mask);
		}

		/// <summary>
		/// Reads each register in turn, unmasked. Example with three registers: progress goes 33,
		/// 66, 100, and then 100 again at the end.
		/// </summary>
		public static void NonBurstReadRegisters(IEnumerable<ProgramData.Register> registers, ProgramData.IOProgressCallbackType progressCallback)
		{
			// A null or empty list does no I/O but still reports 100.
			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			int iTotal = registers.Count();
			int iCompleted = 0;

			foreach (var node in registers)
			{
                CmodTransfer.MaskedReadRegister(node, null);

				// A false return stops the loop; the final 100 below is still sent.
				if (ProgramData.CallbackIOProgress(progressCallback, (++iCompleted * 100) / iTotal) == false)
				{
					break;
				}
            }

			ProgramData.CallbackIOProgress(progressCallback, 100);
		}

		/// <summary>
		/// RegisterValuePairList pairs each register with a mask here; with no masks the unmasked
		/// overload runs instead.
		/// </summary>
		public static void NonBurstReadRegisters(IEnumerable<ProgramData.Register> registers, IEnumerable<int> masks, ProgramData.IOProgressCallbackType progressCallback)
		{
			// Masks are checked before registers, the reverse of the burst overloads; empty
			// registers report 100 either way.
			if (masks.NullOrEmpty())
			{
				NonBurstReadRegisters(registers, progressCallback);
				return;
			}

			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			var registerValuePairList = new RegisterValuePairList<int>(registers, masks);

			int iTotal = registerValuePairList.Count();
			int iCompleted = 0;

			foreach (var pair in registerValuePairList)
			{
                // Only exactly "Y" takes this path, and only where the bus can burst the register;
                // otherwise it is read alone. The outer loop reports progress for each register.
                if (pair.Register.FakeClear.CompareTo("Y") == 0 && TransferPhy(pair.Register).IsBurstReadSupported(new[] { pair.Register }))
                {
					//Create a new attribute collecton with ATTR key
					var attrs_ = new AttrCollection("ATTR", pair.Register.Attrs);
					//Create a fake register for reading a masked value that clears on read.
					var regs_ = new ProgramData.Register[] { new ProgramData.Register(pair.Register.Slave, "FAKE", pair.Register.Address - 1, attrs_), pair.Register };
					//For the fake register, always mask with 0xFF
					var masks_ = new int[] { (int)0xFF, pair.Value };
					//Do a burst read of the fake register and the target register together
					BurstReadRegisters(regs_, masks_, null);
					//Store the masked value into the target register
					pair.Register.IntValue = regs_[1].IntValue;
                }
                else
                {
                    // A single read with this register's mask, updating its buffered value.
                    CmodTransfer.MaskedReadRegister(pair.Register, pair.Value);
                }

                if (ProgramData.CallbackIOProgress(progressCallback, (++iCompleted * 100) / iTotal) == false)
				{
					break;
				}
			}

			ProgramData.CallbackIOProgress(progressCallback, 100);
		}

		/// <summary>
		/// Writes each register's own IntValue over the whole register, with no read first.
		/// </summary>
		public static void NonBurstWriteRegisters(IEnumerable<ProgramData.Register> registers, ProgramData.IOProgressCallbackType progressCallback)
		{
			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			int iTotal = registers.Count();
			int iCompleted = 0;

			foreach (var node in registers)
			{
                CmodTransfer.MaskedWriteRegister(node, node.IntValue, null);

                if (ProgramData.CallbackIOProgress(progressCallback, (++iCompleted * 100) / iTotal) == false)
				{
					break;
				}
			}
			ProgramData.CallbackIOProgress(progressCallback, 100);
		}

		/// <summary>
		/// Each register's IntValue is written under its paired mask, so a partial mask costs a
		/// read before the write.
		/// </summary>
		public static void NonBurstWriteRegisters(IEnumerable<ProgramData.Register> registers, IEnumerable<int> masks, ProgramData.IOProgressCallbackType progressCallback)
		{
			if (masks.NullOrEmpty())
			{
				NonBurstWriteRegisters(registers, progressCallback);
				return;
			}

			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			var registerValuePairList = new RegisterValuePairList<int>(registers, masks);

			int iTotal = registerValuePairList.Count();
			int iCompleted = 0;

			foreach (var pair in registerValuePairList)
			{
                CmodTransfer.MaskedWriteRegister(pair.Register, pair.Register.IntValue, pair.Value);

                if (ProgramData.CallbackIOProgress(progressCallback, (++iCompleted * 100) / iTotal) == false)
				{
					break;
				}
			}

			ProgramData.CallbackIOProgress(progressCallback, 100);
		}

		/// <summary>
		/// Registers are split by slave and bus. Each group either goes to the bus object in one
		/// burst or, if the bus refuses that group, through the one-at-a-time loop with the group's
		/// scaled callback.
		/// </summary>
		public static void BurstReadRegisters(IEnumerable<ProgramData.Register> registers, ProgramData.IOProgressCallbackType progressCallback)
		{
			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			DoBurstIOCallback<ProgramData.Register> doBurstIO = (BusType _bus, IEnumerable<ProgramData.Register> _registers, ProgramData.IOProgressCallbackType _progressCallback) =>
			{
				var transferPhy = m_TransferPhys[_bus];

				// Support is asked per group, so one bus may burst while another falls back.
				if(transferPhy.IsBurstReadSupported(_registers))
				{
					transferPhy.BurstReadRegisters(CmodComm.Current, _registers, _progressCallback);
				}
				else
				{
					CmodTransfer.NonBurstReadRegisters(_registers, _progressCallback);
				}
			};

			// T is Register here, so both conversions return their argument.
			BurstRegisterIO_PerSlave(registers, (ProgramData.Register _target) => { return _target; }, (ProgramData.Register _register) => { return _register; }, doBurstIO, progressCallback);
		}

		/// <summary>
		/// An empty register list ends before the masks are looked at; no masks means the unmasked
		/// burst read.
		/// </summary>
		public static void BurstReadRegisters(IEnumerable<ProgramData.Register> registers, IEnumerable<int> masks, ProgramData.IOProgressCallbackType progressCallback)
		{
			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			if (masks.NullOrEmpty())
			{
				BurstReadRegisters(registers, progressCallback);
				return;
			}

			DoBurstIOCallback<RegisterValuePair<int>> doBurstIO = (BusType _bus, IEnumerable<RegisterValuePair<int>> _pairsRegMask, ProgramData.IOProgressCallbackType _progressCallback) =>
			{
				// Projections of the group's pairs into registers and masks, used by the support
				// check and the fallback.
				var regs = _pairsRegMask.Select(_pair => { return _pair.Register; });
				var msks = _pairsRegMask.Select(_pair => { return _pair.Value; });

				var transferPhy = m_TransferPhys[_bus];

                // Only the registers decide support; the burst call gets the pairs, so the bus
                // object sees each mask.
                if (transferPhy.IsBurstReadSupported(regs))
				{
					transferPhy.BurstReadRegisters(CmodComm.Current, _pairsRegMask, _progressCallback);
				}
				else
				{
					NonBurstReadRegisters(regs, msks, _progressCallback);
				}
			};

			// The sorted pair list serves as both the targets and the lookup table: toTarget
			// rebuilds each pair by indexing the list with its register.
			RegisterValuePairSortedList<int> listRegMaskPairs = new RegisterValuePairSortedList<int>(registers, masks);
			BurstRegisterIO_PerSlave(listRegMaskPairs, (RegisterValuePair<int> _target) => { return _target.Register; }, (ProgramData.Register _register) => { return new RegisterValuePair<int>(_register, listRegMaskPairs[_register]); }, doBurstIO, progressCallback);
		}

		/// <summary>
		/// Same split and fallback as the unmasked burst read, writing each register's IntValue.
		/// </summary>
		public static void BurstWriteRegisters(IEnumerable<ProgramData.Register> registers, ProgramData.IOProgressCallbackType progressCallback)
		{
			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			DoBurstIOCallback<ProgramData.Register> doBurstIO = (BusType _bus, IEnumerable<ProgramData.Register> _registers, ProgramData.IOProgressCallbackType _progressCallback) =>
			{
				var transferPhy = m_TransferPhys[_bus];

				if (transferPhy.IsBurstWriteSupported(_registers))
				{
					transferPhy.BurstWriteRegisters(CmodComm.Current, _registers, _progressCallback);
				}
				else
				{
					CmodTransfer.NonBurstWriteRegisters(_registers, _progressCallback);
				}
			};

			BurstRegisterIO_PerSlave(registers, (ProgramData.Register _target) => { return _target; }, (ProgramData.Register _register) => { return _register; }, doBurstIO, progressCallback);
		}

		public static void BurstWriteRegisters(IEnumerable<ProgramData.Register> registers, IEnumerable<int> masks, ProgramData.IOProgressCallbackType progressCallback)
		{
			if (registers.NullOrEmpty())
			{
				ProgramData.CallbackIOProgress(progressCallback, 100);
				return;
			}

			if (masks.NullOrEmpty())
			{
				BurstWriteRegisters(registers, progressCallback);
				return;
			}

			DoBurstIOCallback<RegisterValuePair<int>> doBurstIO = (BusType _bus, IEnumerable<RegisterValuePair<int>> _pairsRegMask, ProgramData.IOProgressCallbackType _progressCallback) =>
			{
				var regs = _pairsRegMask.Select(_pair => { return _pair.Register; });
				var msks = _pairsRegMask.Select(_pair => { return _pair.Value; });

				var transferPhy = m_TransferPhys[_bus];

                // Goes ahead only when the bus reports both burst read and burst write support for
                // the group; otherwise the group is written one register at a time with its masks.
                if (transferPhy.IsBurstReadSupported(regs) && transferPhy.IsBurstWriteSupported(regs))
                {
                    transferPhy.BurstWriteRegisters(CmodComm.Current, _pairsRegMask, _progressCallback);
                }
				else
				{
					CmodTransfer.NonBurstWriteRegisters(regs, msks, _progressCallback);
				}
			};

			RegisterValuePairSortedList<int> listRegMaskPairs = new RegisterValuePairSortedList<int>(registers, masks);
			BurstRegisterIO_PerSlave(listRegMaskPairs, (RegisterValuePair<int> _target) => { return _target.Register; }, (ProgramData.Register _register) => { return new RegisterValuePair<int>(_register, listRegMaskPairs[_register]); }, doBurstIO, progressCallback);
		}
	}
}
