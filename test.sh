#!/usr/bin/env bash
# Builds the whole solution and runs every test project; installs what the tests need when missing.
set -euo pipefail
cd "$(dirname "$0")"

# Debian packages the tests use, installed when missing.
missing=()
command -v mariadbd >/dev/null || missing+=(mariadb-server)
command -v mono >/dev/null || missing+=(mono-complete)
ldconfig -p | grep libgdiplus >/dev/null || missing+=(libgdiplus)
command -v nginx >/dev/null || missing+=(nginx-light)
command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
command -v curl >/dev/null || missing+=(curl)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

# The Estimator database: MariaDB on 127.0.0.1:3306, database and user "estimator".
if ! mariadb-admin -uroot ping >/dev/null 2>&1; then
    service mariadb start >/dev/null
fi
mariadb -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS estimator;
CREATE USER IF NOT EXISTS 'estimator'@'127.0.0.1' IDENTIFIED BY 'estimator';
CREATE USER IF NOT EXISTS 'estimator'@'localhost' IDENTIFIED BY 'estimator';
GRANT ALL PRIVILEGES ON *.* TO 'estimator'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO 'estimator'@'localhost';
SQL

dotnet build VALNOTEC.BELROTIX.slnx -nologo -v q
log=$(mktemp)
status=0
dotnet test VALNOTEC.BELROTIX.slnx --no-build -nologo 2>&1 | tee "$log" || status=$?
# Mono's test host now and then crashes on its own, whatever the tests do: the run is made once more when it did.
if grep -q "Test host process crashed" "$log"; then
    status=0
    dotnet test VALNOTEC.BELROTIX.slnx --no-build -nologo 2>&1 | tee "$log" || status=$?
fi
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
rm -f "$log"
echo "$passed passed, $failed failed"
exit $status
