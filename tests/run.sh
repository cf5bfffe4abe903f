#!/usr/bin/env bash
# Builds and runs the tests. The job tests drive the one running game of their test process, so
# each job-test class gets a process (and a game) of its own; the rule tests run together.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build CharlieWin.slnx -v q
# Classes joined by a comma share a process: the achievement rules need a running game, and use
# the online job tests' one.
jobs="StartTests LevelTests SettingsJobTests InventoryJobTests ProgressionJobTests OnlineJobTests,AchievementRuleTests SpecialModeJobTests"
# Each process gets settings and save folders of its own, fresh, as on a first start.
run() { export XDG_CONFIG_HOME=$(mktemp -d) XDG_DATA_HOME=$(mktemp -d); ALSOFT_DRIVERS=null xvfb-run -a -s "-screen 0 1280x720x24" dotnet test CharlieWin.slnx --no-build --filter "$1"; }
rules=""
for c in ${jobs//,/ }; do rules="$rules&FullyQualifiedName!~CharlieWin.Tests.$c"; done
run "${rules#&}"
for p in $jobs; do f=""; for c in ${p//,/ }; do f="$f|FullyQualifiedName~CharlieWin.Tests.$c"; done; run "${f#|}"; done
